/*
 * Lets code running off the UI thread read or change WinForms controls. Each static helper does
 * one property read, write or call on a form or control. Most helpers have a delegate type of the
 * same shape, so a worker can pass the helper and its arguments to the control's Invoke or
 * BeginInvoke, which runs it on the thread that owns the control. The helpers do no marshalling
 * themselves, so calling one directly from a worker thread touches the control from that worker
 * thread.
 */
using System.Windows.Forms;

namespace Chin
{
    public class Utils
    {
        #region 定義從Thread線程改UI的委派
        public delegate void myDoClose(Form f);
        public delegate void myDoRefresh(Form f);        
        public delegate void myHideForm(Form f);
        public delegate void mySetMinimizeBox(Form f, bool val);
        public delegate void mySetWindowState(Form f, FormWindowState fws);
        public delegate void mySetButtonText(Button btn, string str);
        public delegate void mySetButtonEnable(Button btn, bool enable);
        public delegate void mySetProgressValue(ProgressBar pb, int valu);
        public delegate void mySetProgressValuePlus(ProgressBar pb);
        public delegate void mySetProgressMax(ProgressBar pb, int m);
        public delegate void mySetLabelText(Label lbl, string str);
        public delegate void mySetCheckBoxValue(CheckBox cb);
        /// <summary>
        /// Delegates with a return type are meant for Invoke, which hands the result back boxed as
        /// object, so the caller casts it to bool or string.
        /// </summary>
        public delegate bool myGetCheckBoxValue(CheckBox cb);
        public delegate void mySetTextBoxText(TextBox txt, string str);
        public delegate string myGetTextBoxText(TextBox txt);
        public delegate void mySetRichTextBoxText(RichTextBox txt, string str);
        public delegate string myGetRichTextBoxText(RichTextBox txt);
        #endregion
        #region 主要給Thread裡面呼叫使用的Function
        public static void DoRefresh(Form f)
        {
            f.Refresh();
        }
        public static void DoClose(Form f)
        {
            // Close raises FormClosing, which a handler can cancel, so the form may still be open
            // after this returns.
            f.Close();
        }
        public static void HideForm(Form f)
        {
            f.Hide();
        }
        public static void SetMinimizeBox(Form f, bool val)
        {
            f.MinimizeBox = val;
        }
        public static void SetWindowState(Form f, FormWindowState fws)
        {
            f.WindowState = fws;
        }

        public static void SetButtonText(Button btn, string str)
        {
            btn.Text = str;
        }
        public static void SetButtonEnable(Button btn, bool enable)
        {
            btn.Enabled = enable;
        }
        /// <summary>
        /// ProgressBar rejects a Value outside Minimum to Maximum with ArgumentOutOfRangeException.
        /// With the default range of 0 to 100, passing 101 throws on the UI thread.
        /// </summary>
        public static void SetProgressValue(ProgressBar pb, int valu)
        {
            pb.Value = valu;
        }
        public static void SetProgressValuePlus(ProgressBar pb)
        {
            // Adds one per call, so a bar already at Maximum throws here rather than staying full.
            pb.Value += 1;
        }
        public static void SetProgressMax(ProgressBar pb, int m)
        {
            pb.Maximum = m;
        }
        public static void SetLabelText(Label lbl, string str)
        {
            lbl.Text = str;
        }
        public static bool GetCheckBoxValue(CheckBox cb)
        {
            return cb.Checked;
        }
        public static void SetCheckBoxValue(CheckBox cb, bool val)
        {
            cb.Checked = val;
        }
        public static string GetTextBoxText(TextBox txt)
        {
            return txt.Text;
        }
        public static void SetTextBoxText(TextBox txt, string str)
        {
            txt.Text = str;
        }
        public static string GetRichTextBoxText(RichTextBox txt)
        {
            return txt.Text;
        }
        public static void SetRichTextBoxText(RichTextBox txt, string str)
        {
            txt.Text = str;
        }

        #endregion
    }
}
