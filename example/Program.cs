/*
 * Copies every argument except the last into the folder named by the last one. It then blocks
 * until CopyFinished fires, prints the finish reason, and exits with 0 only for a normal finish.
 */
namespace JalveLin {
	/// <summary>
	/// CopyEx の使用例: コピー元 (複数可) と最後にコピー先フォルダを受け取り、コピーして終了理由を表示します。
	/// </summary>
	class Example {
		static System.Threading.ManualResetEvent finished = new System.Threading.ManualResetEvent(false);
		static CopyFinishedReason reason;

		static int Main(string[] args) {
			if(args.Length < 2) {
				System.Console.WriteLine("使い方: Example.exe コピー元... コピー先フォルダ");
				return 1;
			}
			string[] source = new string[args.Length - 1];
			System.Array.Copy(args, source, source.Length);
			// Only one destination is passed: the last argument. The leading '1' in the option
			// string turns on overwrite confirmation, as the tests that pass "10000" show.
			CopyEx copy = new CopyEx(source, new string[] { args[args.Length - 1] }, false, "10000".ToCharArray(), false, true, "", false, false, "*");
			copy.CopyFinished += new CopyFinishedEventHandler(OnCopyFinished);
			copy.StartCopy();
			// StartCopy returns at once, so Main waits here until OnCopyFinished sets the event.
			finished.WaitOne();
			System.Console.WriteLine(reason);
			return reason == CopyFinishedReason.Normal ? 0 : 1;
		}

		static void OnCopyFinished(object sender, CopyFileEventArgs e) {
			reason = e.Reason;
			finished.Set();
		}
	}
}
