/*
 * A dialog that asks whether to overwrite a destination with a source, showing a message, both
 * paths, each path's icon, and its last write time and size (or a folder marker). Comfirm_Load
 * reads the paths back out of the labels to fill in the details. The two picture boxes draw the
 * icons held in fields, which the form disposes. Each of the four buttons stores a ComfirmResult
 * in the public Result field, sets ShouldClose, then closes the form. Any close that no button
 * started leaves Result as No.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Chin
{
    /// <summary>
    /// Summary description for Comfirm.
    /// </summary>
    public class Comfirm : Form
    {
        #region インスタンス変数

        /// <summary>
        /// Set true only by the button handlers, just before they call Close, so Comfirm_Closing
        /// can tell a button close from any other close.
        /// </summary>
        private bool ShouldClose;
        private Icon SrcIcon;
        private Icon DestIcon;
        /// <summary>
        /// Read by the caller once the dialog has closed.
        /// </summary>
        public ComfirmResult Result;

        #endregion
        private System.Windows.Forms.Label LabelSRCText;
        private System.Windows.Forms.Label HeaderText;
        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.Button Cancel;
        private System.Windows.Forms.Button AllOK;
        private System.Windows.Forms.Label LabelText;
        private System.Windows.Forms.Button No;
        private System.Windows.Forms.Label LabelFrom;
        private System.Windows.Forms.Label LabelModifiedAt;
        private System.Windows.Forms.Label LabelFileSize;
        private System.Windows.Forms.Label LabelSRCTime;
        private System.Windows.Forms.Label LabelSRCSize;
        private System.Windows.Forms.Label LabelDestTime;
        private System.Windows.Forms.Label LabelDESTSize;
        private System.Windows.Forms.Label LabelTo;
        private System.Windows.Forms.Label LabelForDest;
        private System.Windows.Forms.Label LabelDestModifiedAt;
        private System.Windows.Forms.Label LabelDestFileSize;
        private System.Windows.Forms.PictureBox FileIconSource;
        private System.Windows.Forms.PictureBox FileIconDest;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region コンストラクタ・デストラクタ
        /// <summary>
        /// f and t are the source and destination paths; Comfirm_Load reads them back from
        /// LabelFrom and LabelTo.
        /// </summary>
        public Comfirm(String msg, String f, String t)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            LabelText.Text = msg;
            LabelFrom.Text = f;
            LabelTo.Text = t;
            ShouldClose = false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
                // The icons must outlive Comfirm_Load because every repaint draws them again, so
                // they are released only here.
                if (SrcIcon != null) SrcIcon.Dispose();
                if (DestIcon != null) DestIcon.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.LabelText = new System.Windows.Forms.Label();
            this.HeaderText = new System.Windows.Forms.Label();
            this.OK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.AllOK = new System.Windows.Forms.Button();
            this.LabelFrom = new System.Windows.Forms.Label();
            this.LabelSRCText = new System.Windows.Forms.Label();
            this.No = new System.Windows.Forms.Button();
            this.LabelTo = new System.Windows.Forms.Label();
            this.LabelForDest = new System.Windows.Forms.Label();
            this.LabelModifiedAt = new System.Windows.Forms.Label();
            this.LabelFileSize = new System.Windows.Forms.Label();
            this.LabelSRCSize = new System.Windows.Forms.Label();
            this.LabelSRCTime = new System.Windows.Forms.Label();
            this.LabelDestModifiedAt = new System.Windows.Forms.Label();
            this.LabelDestFileSize = new System.Windows.Forms.Label();
            this.LabelDestTime = new System.Windows.Forms.Label();
            this.LabelDESTSize = new System.Windows.Forms.Label();
            this.FileIconSource = new System.Windows.Forms.PictureBox();
            this.FileIconDest = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.LabelText.Location = new System.Drawing.Point(32, 24);
            this.LabelText.Name = "labelMessage";
            this.LabelText.Size = new System.Drawing.Size(432, 24);
            this.LabelText.TabIndex = 0;
            // 
            // label1
            // 
            this.HeaderText.AutoSize = true;
            this.HeaderText.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.HeaderText.Location = new System.Drawing.Point(48, 51);
            this.HeaderText.Name = "label1";
            this.HeaderText.Size = new System.Drawing.Size(90, 15);
            this.HeaderText.TabIndex = 0;
            this.HeaderText.Text = "上書きしますか？";
            // 
            // button1
            // 
            this.OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.OK.Location = new System.Drawing.Point(112, 272);
            this.OK.Name = "button1";
            this.OK.Size = new System.Drawing.Size(88, 24);
            this.OK.TabIndex = 1;
            this.OK.Text = "はい";
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // button2
            // 
            this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.Cancel.Location = new System.Drawing.Point(400, 272);
            this.Cancel.Name = "button2";
            this.Cancel.Size = new System.Drawing.Size(88, 24);
            this.Cancel.TabIndex = 3;
            this.Cancel.Text = "中止";
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // button3
            // 
            this.AllOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.AllOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.AllOK.Location = new System.Drawing.Point(304, 272);
            this.AllOK.Name = "button3";
            this.AllOK.Size = new System.Drawing.Size(88, 24);
            this.AllOK.TabIndex = 2;
            this.AllOK.Text = "すべて上書き";
            this.AllOK.Click += new System.EventHandler(this.AllOK_Click);
            // 
            // labelFrom
            // 
            this.LabelFrom.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.LabelFrom.ForeColor = System.Drawing.Color.BlueViolet;
            this.LabelFrom.Location = new System.Drawing.Point(80, 83);
            this.LabelFrom.Name = "labelFrom";
            this.LabelFrom.Size = new System.Drawing.Size(376, 32);
            this.LabelFrom.TabIndex = 0;
            this.LabelFrom.Text = "labelFrom";
            // 
            // label4
            // 
            this.LabelSRCText.AutoSize = true;
            this.LabelSRCText.Location = new System.Drawing.Point(24, 83);
            this.LabelSRCText.Name = "label4";
            this.LabelSRCText.Size = new System.Drawing.Size(45, 15);
            this.LabelSRCText.TabIndex = 2;
            this.LabelSRCText.Text = "コピー元";
            // 
            // button4
            // 
            this.No.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.No.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.No.Location = new System.Drawing.Point(208, 272);
            this.No.Name = "button4";
            this.No.Size = new System.Drawing.Size(88, 24);
            this.No.TabIndex = 0;
            this.No.Text = "いいえ";
            this.No.Click += new System.EventHandler(this.No_Click);
            // 
            // label2
            // 
            this.LabelModifiedAt.AutoSize = true;
            this.LabelModifiedAt.Location = new System.Drawing.Point(80, 120);
            this.LabelModifiedAt.Name = "label2";
            this.LabelModifiedAt.Size = new System.Drawing.Size(54, 15);
            this.LabelModifiedAt.TabIndex = 3;
            this.LabelModifiedAt.Text = "更新時間";
            // 
            // label3
            // 
            this.LabelFileSize.AutoSize = true;
            this.LabelFileSize.Location = new System.Drawing.Point(96, 140);
            this.LabelFileSize.Name = "label3";
            this.LabelFileSize.Size = new System.Drawing.Size(34, 15);
            this.LabelFileSize.TabIndex = 3;
            this.LabelFileSize.Text = "サイズ";
            // 
            // labelSRCSize
            // 
            this.LabelSRCSize.Location = new System.Drawing.Point(152, 140);
            this.LabelSRCSize.Name = "labelSRCSize";
            this.LabelSRCSize.Size = new System.Drawing.Size(272, 13);
            this.LabelSRCSize.TabIndex = 4;
            this.LabelSRCSize.Text = "label5";
            // 
            // labelSRCTime
            // 
            this.LabelSRCTime.Location = new System.Drawing.Point(152, 120);
            this.LabelSRCTime.Name = "labelSRCTime";
            this.LabelSRCTime.Size = new System.Drawing.Size(272, 13);
            this.LabelSRCTime.TabIndex = 4;
            this.LabelSRCTime.Text = "label5";
            // 
            // labelDESTTime
            // 
            this.LabelDestTime.Location = new System.Drawing.Point(152, 215);
            this.LabelDestTime.Name = "labelDESTTime";
            this.LabelDestTime.Size = new System.Drawing.Size(272, 13);
            this.LabelDestTime.TabIndex = 4;
            this.LabelDestTime.Text = "label5";
            // 
            // labelDESTSize
            // 
            this.LabelDESTSize.Location = new System.Drawing.Point(152, 235);
            this.LabelDESTSize.Name = "labelDESTSize";
            this.LabelDESTSize.Size = new System.Drawing.Size(272, 13);
            this.LabelDESTSize.TabIndex = 4;
            this.LabelDESTSize.Text = "label5";
            // 
            // labelTo
            // 
            this.LabelTo.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.LabelTo.ForeColor = System.Drawing.Color.OrangeRed;
            this.LabelTo.Location = new System.Drawing.Point(80, 179);
            this.LabelTo.Name = "labelTo";
            this.LabelTo.Size = new System.Drawing.Size(376, 32);
            this.LabelTo.TabIndex = 0;
            this.LabelTo.Text = "labelTo";
            // 
            // label8
            // 
            this.LabelForDest.AutoSize = true;
            this.LabelForDest.Location = new System.Drawing.Point(24, 179);
            this.LabelForDest.Name = "label8";
            this.LabelForDest.Size = new System.Drawing.Size(45, 15);
            this.LabelForDest.TabIndex = 2;
            this.LabelForDest.Text = "コピー先";
            // 
            // label9
            // 
            this.LabelDestModifiedAt.AutoSize = true;
            this.LabelDestModifiedAt.Location = new System.Drawing.Point(80, 215);
            this.LabelDestModifiedAt.Name = "label9";
            this.LabelDestModifiedAt.Size = new System.Drawing.Size(54, 15);
            this.LabelDestModifiedAt.TabIndex = 3;
            this.LabelDestModifiedAt.Text = "更新時間";
            // 
            // label10
            // 
            this.LabelDestFileSize.AutoSize = true;
            this.LabelDestFileSize.Location = new System.Drawing.Point(96, 235);
            this.LabelDestFileSize.Name = "label10";
            this.LabelDestFileSize.Size = new System.Drawing.Size(34, 15);
            this.LabelDestFileSize.TabIndex = 3;
            this.LabelDestFileSize.Text = "サイズ";
            // 
            // pictureSRC
            // 
            this.FileIconSource.Location = new System.Drawing.Point(32, 112);
            this.FileIconSource.Name = "pictureSRC";
            this.FileIconSource.Size = new System.Drawing.Size(32, 32);
            this.FileIconSource.TabIndex = 5;
            this.FileIconSource.TabStop = false;
            this.FileIconSource.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureSRC_Paint);
            // 
            // pictureDEST
            // 
            this.FileIconDest.Location = new System.Drawing.Point(32, 208);
            this.FileIconDest.Name = "pictureDEST";
            this.FileIconDest.Size = new System.Drawing.Size(32, 32);
            this.FileIconDest.TabIndex = 5;
            this.FileIconDest.TabStop = false;
            this.FileIconDest.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureDEST_Paint);
            // 
            // Comfirm
            // 
            this.AcceptButton = this.No;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(498, 304);
            this.ControlBox = false;
            this.Controls.Add(this.FileIconSource);
            this.Controls.Add(this.LabelSRCSize);
            this.Controls.Add(this.LabelModifiedAt);
            this.Controls.Add(this.LabelSRCText);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.LabelText);
            this.Controls.Add(this.HeaderText);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.AllOK);
            this.Controls.Add(this.LabelFrom);
            this.Controls.Add(this.No);
            this.Controls.Add(this.LabelFileSize);
            this.Controls.Add(this.LabelSRCTime);
            this.Controls.Add(this.LabelDestTime);
            this.Controls.Add(this.LabelDESTSize);
            this.Controls.Add(this.LabelTo);
            this.Controls.Add(this.LabelForDest);
            this.Controls.Add(this.LabelDestModifiedAt);
            this.Controls.Add(this.LabelDestFileSize);
            this.Controls.Add(this.FileIconDest);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Comfirm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "上書き確認";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Comfirm_Closing);
            this.Load += new System.EventHandler(this.Comfirm_Load);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// モードを列挙する。
        /// </summary>
        public enum ComfirmResult {
            /// <summary>
            /// Each value comes from one button: All from AllOK, Yes from OK, No from No, Abort
            /// from Cancel. No is also what a close without a button yields.
            /// </summary>
            All, Yes, No, Abort 
        };

        #region ボタンイベントリスナー

        private void OK_Click(object sender, System.EventArgs e)
        {
            Result = ComfirmResult.Yes;
            // ShouldClose must be set before Close, because Close raises Closing, which would
            // otherwise replace Result with No.
            ShouldClose = true;
            Close();
        }

        private void Cancel_Click(object sender, System.EventArgs e)
        {
            Result = ComfirmResult.Abort;
            ShouldClose = true;
            Close();
        }

        private void No_Click(object sender, System.EventArgs e)
        {
            Result = ComfirmResult.No;
            ShouldClose = true;
            Close();
        }

        private void AllOK_Click(object sender, System.EventArgs e)
        {
            Result = ComfirmResult.All;
            ShouldClose = true;
            Close();
        }
        
        private void Comfirm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // e.Cancel is never set, so the close always goes ahead.
            if (!ShouldClose) Result = ComfirmResult.No;
        }
        #endregion

        #region Raw code

        private void Comfirm_Load(object sender, System.EventArgs e)
        {
            try
            {
                // The paths are read back from the labels, so LabelFrom and LabelTo must hold the
                // raw paths given to the constructor.
                // The icons are painted later, so they are disposed with this dialog and not here.
                MyFileIcon mfi = new MyFileIcon(LabelFrom.Text);
                SrcIcon = mfi.TheIcon;
                mfi = new MyFileIcon(LabelTo.Text);
                DestIcon = mfi.TheIcon;
                // For a directory or a missing path, File.Exists is false and both paths are
                // treated as folders. The destination is assumed to be the same kind as the
                // source.
                if (File.Exists(LabelFrom.Text))
                {
                    LabelSRCTime.Text = new FileInfo(LabelFrom.Text).LastWriteTime.ToString();
                    // "#,##0" groups thousands, so a length of 1234567 shows as "1,234,567 Bytes"
                    // (the separator depends on the culture), and 0 shows as "0 Bytes".
                    LabelSRCSize.Text = new FileInfo(LabelFrom.Text).Length.ToString("#,##0") + " Bytes";
                    LabelDestTime.Text = new FileInfo(LabelTo.Text).LastWriteTime.ToString();
                    LabelDESTSize.Text = new FileInfo(LabelTo.Text).Length.ToString("#,##0") + " Bytes";
                } else {
                    LabelSRCTime.Text = new DirectoryInfo(LabelFrom.Text).LastWriteTime.ToString();
                    LabelSRCSize.Text = "フォルダ";
                    LabelDestTime.Text = new DirectoryInfo(LabelTo.Text).LastWriteTime.ToString();
                    LabelDESTSize.Text = "フォルダ";
                }
            } catch {
                // Any failure blanks all four detail labels, including any filled before the
                // exception. Icons already taken stay assigned.
                LabelSRCTime.Text = "";
                LabelSRCSize.Text = "";
                LabelDestTime.Text = "";
                LabelDESTSize.Text = "";
            }
        }

        private void pictureSRC_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                // Draws at the top-left of the 32x32 box. If SrcIcon was never set, the exception
                // is swallowed and the box stays empty.
                e.Graphics.DrawIcon(SrcIcon,0,0);
            }
            catch {}
        }

        private void pictureDEST_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                // Same as the source box; a missing DestIcon leaves this box empty.
                e.Graphics.DrawIcon(DestIcon,0,0);
            }
            catch {}
        }
        #endregion
    }
}
