/*
 * xUnit tests drive CopyEx end to end inside a temporary folder that is unique to each test
 * instance. Make maps named options onto the constructor's positional arguments. Run subscribes to
 * CopyFinished, starts the copy and runs an optional callback on the test thread while the copy
 * proceeds, then waits for the finish reason. The callbacks reach the copy windows through
 * WaitForForm, which polls Application.OpenForms, and Press, which clicks a button by its caption
 * on the form's own thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using JalveLin;
using Xunit;

public class CopyExTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own Guid-named folder.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "copyex-" + Guid.NewGuid().ToString("N"));

    public CopyExTests()
    {
        Directory.CreateDirectory(root);
    }

    public void Dispose()
    {
        // The recursive delete removes everything a test wrote, including moved and copied trees.
        Directory.Delete(root, true);
    }

    string Folder(string name)
    {
        return Directory.CreateDirectory(Path.Combine(root, name)).FullName;
    }

    string Write(string path, string text)
    {
        path = Path.Combine(root, path);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    static CopyEx Make(string source, string dest, string option = "00000", bool move = false,
                       string log = null, bool attributes = false, bool background = false, string pattern = "*")
    {
        // Logging is turned on only when a log path is given. Otherwise an empty path is passed.
        return new CopyEx(new[] { source }, new[] { dest }, false, option.ToCharArray(), move,
                          log != null, log ?? "", attributes, background, pattern);
    }

    static CopyFinishedReason Run(CopyEx copy, Action whileCopying = null)
    {
        var done = new ManualResetEvent(false);
        var reason = (CopyFinishedReason)(-1);
        copy.CopyFinished += (s, e) => { reason = e.Reason; done.Set(); };
        copy.StartCopy();
        // The callback runs while the copy thread is working, so it can wait for windows and press
        // their buttons.
        whileCopying?.Invoke();
        // The wait gives up after 60 seconds and fails the test instead of hanging.
        Assert.True(done.WaitOne(60000), "CopyFinished was not raised");
        return reason;
    }

    static T WaitForForm<T>(T other = null) where T : Form
    {
        // 400 tries of 25 ms each poll for about 10 seconds.
        for (int i = 0; i < 400; i++)
        {
            // Excluding `other` lets a caller skip a dialog it already answered that may still be
            // listed as open.
            T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f != other);
            // A form is returned only once its handle exists, because Press calls Invoke on it.
            if (form != null && form.IsHandleCreated) return form;
            Thread.Sleep(25);
        }
        throw new TimeoutException(typeof(T).Name + " did not open");
    }

    string BigFile()
    {
        string path = Path.Combine(Folder("src"), "big.bin");
        // 4 << 20 gives 4,194,304 zero bytes, enough that a small transfer size keeps the copy
        // busy while the test acts.
        File.WriteAllBytes(path, new byte[4 << 20]);
        return path;
    }

    // Waits for a confirmation dialog other than the one answered before, and presses a button.
    static Chin.Comfirm Answer(string button, Chin.Comfirm answered = null)
    {
        Chin.Comfirm dialog = WaitForForm<Chin.Comfirm>(answered);
        Press(dialog, button);
        return dialog;
    }

    static void Press(Form form, string text)
    {
        Button button = form.Controls.OfType<Button>().Single(b => b.Text == text);
        form.Invoke((MethodInvoker)button.PerformClick);
    }

    [Fact]
    public void ConstructorRefusesBadArguments()
    {
        string source = Write("src/a.txt", "a"), dest = Folder("dest");
        Assert.Throws<IOException>(() => Make(Path.Combine(root, "none"), dest));
        Assert.Throws<IOException>(() => Make(source, Path.Combine(root, "none")));
        // The option string here has four characters instead of five.
        Assert.Throws<ArgumentException>(() => Make(source, dest, "1000"));
        Assert.Throws<IOException>(() => Make(source, dest, log: Path.Combine(root, "none", "log.txt")));
    }

    [Fact]
    public void CopiesFolderTreeMatchingPattern()
    {
        Write("src/a.txt", "alpha");
        Write("src/b.log", "beta");
        Write("src/sub/c.txt", "gamma");
        string dest = Folder("dest");
        CopyEx copy = Make(Path.Combine(root, "src"), dest, pattern: "*.txt");
        Assert.Equal(CopyFinishedReason.Normal, Run(copy));
        Assert.Equal("alpha", File.ReadAllText(Path.Combine(dest, "src", "a.txt")));
        Assert.Equal("gamma", File.ReadAllText(Path.Combine(dest, "src", "sub", "c.txt")));
        Assert.False(File.Exists(Path.Combine(dest, "src", "b.log")));
        // There are two lines, one each for a.txt and sub/c.txt. Folders themselves write no log
        // line.
        Assert.Equal(2, copy.LOG.Length);
        Assert.All(copy.LOG, line => Assert.Equal(4, line.Split('\t').Length));
        Assert.False(copy.Copying);
    }

    [Fact]
    public void MoveRemovesCopiedFilesAndEmptiedFolders()
    {
        Write("src/a.txt", "alpha");
        Write("src/b.log", "beta");
        Write("src/sub/c.txt", "gamma");
        string dest = Folder("dest");
        Assert.Equal(CopyFinishedReason.Normal, Run(Make(Path.Combine(root, "src"), dest, move: true, pattern: "*.txt")));
        Assert.Equal("gamma", File.ReadAllText(Path.Combine(dest, "src", "sub", "c.txt")));
        Assert.False(File.Exists(Path.Combine(root, "src", "a.txt")));
        // "sub" is removed because its only file was moved. "src" stays because the unmatched
        // b.log is still in it.
        Assert.False(Directory.Exists(Path.Combine(root, "src", "sub")));
        Assert.True(File.Exists(Path.Combine(root, "src", "b.log")));
    }

    [Fact]
    public void ExistingFileWithoutConfirmationIsAnError()
    {
        string source = Write("src/a.txt", "new");
        string existing = Write("dest/a.txt", "old");
        CopyEx copy = Make(source, Path.Combine(root, "dest"));
        Assert.Equal(CopyFinishedReason.Error, Run(copy));
        Assert.Equal("old", File.ReadAllText(existing));
        // The only line in the log is the error for the clashing file.
        Assert.Single(copy.LOG);
    }

    [Fact]
    public void ConfirmationAnswersAreFollowed()
    {
        string existing = Write("dest/src/a.txt", "old");
        Write("src/a.txt", "new");
        string source = Path.Combine(root, "src"), dest = Path.Combine(root, "dest");

        // The existing folder is asked about first, then the existing file in it.
        Assert.Equal(CopyFinishedReason.Normal, Run(Make(source, dest, "10000"), () => Answer("いいえ")));
        Assert.Equal("old", File.ReadAllText(existing));

        // "はい" on the folder leads to the file question, and "中止" there ends the run as Cancel.
        Assert.Equal(CopyFinishedReason.Cancel, Run(Make(source, dest, "10000"), () => Answer("中止", Answer("はい"))));
        Assert.Equal("old", File.ReadAllText(existing));

        // "すべて上書き" on the folder sets overwriteAll, so the file is replaced without a second
        // dialog.
        Assert.Equal(CopyFinishedReason.Normal, Run(Make(source, dest, "10000"), () => Answer("すべて上書き")));
        Assert.Equal("new", File.ReadAllText(existing));
    }

    [Fact]
    public void ConfirmationShowsTimesAndSizes()
    {
        string source = Write("src/a.txt", "12345"), dest = Write("dest/a.txt", "1");
        using (var dialog = new Chin.Comfirm("?", source, dest))
        {
            dialog.Show();
            var labels = dialog.Controls.OfType<Label>().ToDictionary(l => l.Name, l => l.Text);
            // The source file holds five one-byte characters, so its size reads "5 Bytes".
            Assert.Equal("5 Bytes", labels["labelSRCSize"]);
            Assert.Equal("1 Bytes", labels["labelDESTSize"]);
            Assert.Equal(File.GetLastWriteTime(source).ToString(), labels["labelSRCTime"]);
            Assert.Equal(File.GetLastWriteTime(dest).ToString(), labels["labelDESTTime"]);
        }
    }

    [Fact]
    public void FileIconReadsDocument()
    {
        var icon = new Chin.MyFileIcon(Write("a.txt", "a"));
        Assert.NotNull(icon.TheIcon);
        icon.Dispose();
    }

    [Fact]
    public void CancelButtonStopsCopyAndRemovesPartialFile()
    {
        string dest = Folder("dest"), partial = Path.Combine(dest, "big.bin");
        CopyEx copy = Make(BigFile(), dest);
        // A small transfer size slows the copy so the cancel arrives while it is still running.
        copy.TranferSize = 256;
        Assert.Equal(CopyFinishedReason.Cancel, Run(copy, () =>
        {
            CopyFiles form = WaitForForm<CopyFiles>();
            while (!File.Exists(partial)) Thread.Sleep(10);
            Press(form, "キャンセル");
        }));
        Assert.False(File.Exists(partial));
    }

    [Fact]
    public void BackgroundCopyShowsNoWindow()
    {
        CopyEx copy = Make(BigFile(), Folder("dest"), background: true);
        copy.TranferSize = 1024;
        Assert.Equal(CopyFinishedReason.Normal, Run(copy, () =>
        {
            CopyFiles form = WaitForForm<CopyFiles>();
            while (!copy.Copying) Thread.Sleep(10);
            // The form is hidden when the window manager activates it.
            for (int i = 0; i < 100 && form.Visible; i++) Thread.Sleep(10);
            Assert.False(form.Visible);
            Assert.True(copy.Copying);
        }));
    }

    [Fact]
    public void LogFileIsShiftJis()
    {
        string log = Path.Combine(root, "copy.log");
        Assert.Equal(CopyFinishedReason.Normal, Run(Make(Write("src/a.txt", "a"), Folder("dest"), log: log)));
        // The log file is decoded as Shift_JIS, and the "コピーしました。" message must read correctly.
        Assert.Contains("\tコピーしました。", File.ReadAllText(log, Encoding.GetEncoding("shift_jis")));
    }

    [Fact]
    public void WithAttributeKeepsReadOnly()
    {
        string source = Write("src/a.txt", "a");
        File.SetAttributes(source, FileAttributes.ReadOnly);
        Run(Make(source, Folder("with"), attributes: true));
        Run(Make(source, Folder("without")));
        // Only the copy made with attributes turned on keeps the ReadOnly flag set on the source.
        Assert.True(File.GetAttributes(Path.Combine(root, "with", "a.txt")).HasFlag(FileAttributes.ReadOnly));
        Assert.False(File.GetAttributes(Path.Combine(root, "without", "a.txt")).HasFlag(FileAttributes.ReadOnly));
    }

    [Fact]
    public void TransferSizeRefusesZero()
    {
        CopyEx copy = Make(Write("src/a.txt", "a"), Folder("dest"));
        Assert.ThrowsAny<Exception>(() => copy.TranferSize = 0);
        // The rejected setter leaves the default of 80 * 1024 = 81,920 in place.
        Assert.Equal(80 * 1024, copy.TranferSize);
    }
}
