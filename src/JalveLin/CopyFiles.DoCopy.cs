/*
 * Runs the copy thread for the CopyFiles form: every source is copied to every destination as one
 * job. Each step is marshalled to the form thread with Invoke, because this code runs off that
 * thread. Folders go through CopyFolder and CopyTree, and every single file goes through
 * CopyJobFile. Overwrite questions go through AskOverwrite, which shows a modal dialog on the form
 * thread. The fields overwriteAll, canceled and errorOccurred are shared across all jobs. Once the
 * user picks "すべて上書き", later conflicts are overwritten without asking, and "中止" stops every
 * remaining loop.
 */
namespace JalveLin {
	/// <summary>
	/// CopyFiles のコピースレッド部分です。
	/// </summary>
	public sealed partial class CopyFiles {
		private bool									overwriteAll;						// すべて上書きが選ばれたか
		private long									folderFiles;						// 対象フォルダのファイル数
		private long									handledFiles;						// 対象フォルダで処理したファイル数

		/// <summary>
		/// コピースレッド本体。コピー元それぞれをコピー先それぞれへコピーします。
		/// </summary>
		private void DoCopy() {
			copying = true;
			// For example, 3 sources and 2 destinations give 6 jobs. Job (i=1, j=0) is reported as
			// number 1*2+0+1 = 3.
			int jobs = copySource.Length * copyDest.Length;
			progressBarJobs.Invoke(new Chin.Utils.mySetProgressMax(Chin.Utils.SetProgressMax), new object[] { progressBarJobs, jobs });
			// A "中止" answer in the overwrite dialog sets canceled, which ends both loops.
			for(int i = 0 ; i < copySource.Length && !canceled ; ++i) {
				for(int j = 0 ; j < copyDest.Length && !canceled ; ++j) {
					labelJobs.Invoke(new Chin.Utils.mySetLabelText(Chin.Utils.SetLabelText), new object[] { labelJobs, jobs.ToString() + " 個のジョブ中 " + (i * copyDest.Length + j + 1).ToString() + " を実行しています" });
					string target = System.IO.Path.Combine(copyDest[j], System.IO.Path.GetFileName(copySource[i]));
					// A move deletes the source only on the last destination. With two
					// destinations, the first copy keeps the source and the second one removes it.
					bool lastJob = j == copyDest.Length - 1;
					int result;
					System.Exception error = null;
					try {
						if(System.IO.Directory.Exists(copySource[i])) {
							result = CopyFolder(copySource[i], target, lastJob);
						} else {
							result = CopyJobFile(copySource[i], target, lastJob);
						}
					} catch(System.Exception ex) {
						// The cancel button aborts this thread. ThreadAbortException is raised
						// again at the end of this catch, so a cancel never reaches the log below.
						result = 1;
						error = ex;
					}
					if(error != null) {
						WriteLog(copySource[i], target, error.Message);
						errorOccurred = true;
					}
					// 2 means the cancel button was pressed; its handler closes the form.
					if(result == 2) {
						return;
					}
					// The bar is stepped for skipped and failed jobs too, so it reaches the job
					// count unless the loop stops early.
					progressBarJobs.Invoke(new Chin.Utils.mySetProgressValuePlus(Chin.Utils.SetProgressValuePlus), new object[] { progressBarJobs });
				}
			}
			// The caption is switched first, because CopyFiles_Closing refuses to close while it
			// reads "キャンセル".
			buttonCancel.Invoke(new Chin.Utils.mySetButtonText(Chin.Utils.SetButtonText), new object[] { buttonCancel, "閉じる" });
			// The check box is read through Invoke as well, because its value belongs to the form
			// thread.
			if((bool)checkBoxClose.Invoke(new Chin.Utils.myGetCheckBoxValue(Chin.Utils.GetCheckBoxValue), new object[] { checkBoxClose })) {
				Invoke(new Chin.Utils.myDoClose(Chin.Utils.DoClose), new object[] { this });
			}
		}

		/// <summary>
		/// フォルダを丸ごとコピーするルーチン
		/// </summary>
		/// <returns>0: 正常終了・スキップ 1: エラー 2: キャンセル</returns>
		private int CopyFolder(string sourceFolder, string destFolder, bool lastJob) {
			// CopyFolder and CopyTree share folderFiles and handledFiles to build the "n 個のファイル中
			// m" label.
			folderFiles = CountFiles(sourceFolder);
			long entries = CountEntries(sourceFolder);
			// A value of -2 from either counter is treated as a failure to read the folder, and
			// the job is logged as an error.
			if(folderFiles == -2 || entries == -2) {
				WriteLog(sourceFolder, destFolder, "フォルダの内容を取得できませんでした。");
				errorOccurred = true;
				return 1;
			}
			handledFiles = 0;
			labelTargetFolder.Invoke(new Chin.Utils.mySetLabelText(Chin.Utils.SetLabelText), new object[] { labelTargetFolder, sourceFolder });
			labelFileCount.Invoke(new Chin.Utils.mySetLabelText(Chin.Utils.SetLabelText), new object[] { labelFileCount, folderFiles.ToString() + " 個のファイル中 0 をコピーしました" });
			progressBarTargetFolder.Invoke(new Chin.Utils.mySetProgressValue(Chin.Utils.SetProgressValue), new object[] { progressBarTargetFolder, 0 });
			// CopyTree steps this bar once for each file handled and once for each subfolder it
			// enters, so its maximum is the entry count rather than the file count.
			progressBarTargetFolder.Invoke(new Chin.Utils.mySetProgressMax(Chin.Utils.SetProgressMax), new object[] { progressBarTargetFolder, (int)entries });

			// The folder question is asked only when confirmation is on or "すべて上書き" was chosen.
			// Otherwise the copy goes ahead into the existing folder, and each clash is handled
			// per file in CopyJobFile.
			if(System.IO.Directory.Exists(destFolder) && (copyOption0 || overwriteAll) && !AskOverwrite("同じ名前のフォルダが既に存在します。", sourceFolder, destFolder)) {
				return 0;
			}

			int result = CopyTree(sourceFolder, destFolder, lastJob);
			// The move clean-up is skipped after an abort and on every destination except the
			// last.
			if(result == 0 && !canceled && moveFile && lastJob) {
				// Moved files are already gone; what is left (skipped, failed or unmatched files)
				// keeps its folders, and only the emptied folders are removed.
				SetNormalAttributes(sourceFolder);
				RemoveEmptyFolders(sourceFolder);
			}
			return result;
		}

		/// <summary>
		/// フォルダ以下を再帰的にコピーするルーチン
		/// </summary>
		private int CopyTree(string sourceFolder, string destFolder, bool lastJob) {
			System.IO.DirectoryInfo folderInfo = new System.IO.DirectoryInfo(sourceFolder);
			// Existing destination folders are reused, because CreateDirectory does nothing for a
			// folder that already exists.
			System.IO.Directory.CreateDirectory(destFolder);
			// Only files are filtered by filePattern. Every subfolder is still entered below, so
			// with "*.txt" a file "b.log" is skipped but "sub/c.txt" is copied.
			foreach(System.IO.FileInfo file in folderInfo.GetFiles(filePattern)) {
				if(CopyJobFile(file.FullName, System.IO.Path.Combine(destFolder, file.Name), lastJob) == 2) {
					return 2;
				}
				// An "中止" answer makes CopyJobFile return 0 with canceled set. The check here
				// stops the tree without counting that file as handled.
				if(canceled) {
					return 0;
				}
				++handledFiles;
				labelFileCount.Invoke(new Chin.Utils.mySetLabelText(Chin.Utils.SetLabelText), new object[] { labelFileCount, folderFiles.ToString() + " 個のファイル中 " + handledFiles.ToString() + " をコピーしました" });
				progressBarTargetFolder.Invoke(new Chin.Utils.mySetProgressValuePlus(Chin.Utils.SetProgressValuePlus), new object[] { progressBarTargetFolder });
			}
			foreach(System.IO.DirectoryInfo dir in folderInfo.GetDirectories()) {
				progressBarTargetFolder.Invoke(new Chin.Utils.mySetProgressValuePlus(Chin.Utils.SetProgressValuePlus), new object[] { progressBarTargetFolder });
				int result = CopyTree(dir.FullName, System.IO.Path.Combine(destFolder, dir.Name), lastJob);
				if(result == 2 || canceled) {
					return result;
				}
			}
			return 0;
		}

		/// <summary>
		/// 空になったフォルダを深い方から削除します
		/// </summary>
		private void RemoveEmptyFolders(string targetFolder) {
			// Children are processed before their parent is tested. A chain of folders that held
			// only moved files is therefore removed from the bottom up.
			foreach(System.IO.DirectoryInfo dir in (new System.IO.DirectoryInfo(targetFolder)).GetDirectories()) {
				RemoveEmptyFolders(dir.FullName);
			}
			if(System.IO.Directory.GetFileSystemEntries(targetFolder).Length == 0) {
				System.IO.Directory.Delete(targetFolder);
			}
		}

		/// <summary>
		/// 1 ファイルを上書き確認・コピー・属性設定・移動し、ログに残すルーチン
		/// </summary>
		/// <returns>0: 正常終了・スキップ 1: エラー 2: キャンセル</returns>
		private int CopyJobFile(string sourceFile, string destFile, bool lastJob) {
			System.Exception error = null;
			int result;
			try {
				// Without confirmation, an existing file is passed straight to CopyFile. The tests
				// expect that case to finish as an error with the old file left unchanged.
				if(System.IO.File.Exists(destFile) && (copyOption0 || overwriteAll)) {
					if(!AskOverwrite("同じ名前のファイルが既に存在します。", sourceFile, destFile)) {
						// A "いいえ" answer has already been logged by AskOverwrite, and an "中止"
						// answer by its cancel line, so nothing more is logged here.
						return 0;
					}
					System.IO.File.Delete(destFile);
				}
				result = CopyFile(sourceFile, destFile, out error);
				if(result == 0 && withAttribute) {
					System.IO.File.SetAttributes(destFile, System.IO.File.GetAttributes(sourceFile));
				}
				if(result == 0 && moveFile && lastJob) {
					System.IO.File.Delete(sourceFile);
				}
			} catch(System.Exception ex) {
				// As in DoCopy, a ThreadAbortException leaves at the end of this catch.
				result = 1;
				error = ex;
			}
			// A result of 2 (cancel) writes no log line. A result of 1 relies on error having been
			// set, either by CopyFile's out parameter or by the catch.
			if(result == 1) {
				WriteLog(sourceFile, destFile, error.Message);
				errorOccurred = true;
			} else if(result == 0) {
				WriteLog(sourceFile, destFile, moveFile && lastJob ? "移動しました。" : "コピーしました。");
			}
			return result;
		}

		/// <summary>
		/// 上書き確認。「すべて上書き」の後は確認しません。
		/// 「いいえ」はスキップをログに残し、「中止」は canceled を立てます。
		/// </summary>
		/// <returns>上書きしてよければ true</returns>
		private bool AskOverwrite(string message, string source, string dest) {
			if(overwriteAll) {
				return true;
			}
			// Invoke blocks the copy thread until the user answers on the form thread.
			Chin.Comfirm.ComfirmResult answer = (Chin.Comfirm.ComfirmResult)Invoke(new ShowComfirmHandler(ShowComfirm), new object[] { message, source, dest });
			if(answer == Chin.Comfirm.ComfirmResult.All) {
				// Setting overwriteAll also makes the condition `copyOption0 || overwriteAll`
				// true, so later existing files are deleted and replaced without a prompt.
				overwriteAll = true;
			} else if(answer == Chin.Comfirm.ComfirmResult.No) {
				WriteLog(source, dest, "スキップしました。");
			} else if(answer == Chin.Comfirm.ComfirmResult.Abort) {
				canceled = true;
				// The cancel line goes to logOutput only and is not added to logList. Its source
				// and destination fields are empty.
				logOutput(System.DateTime.Now.ToString() + "\t\t\tユーザーによりキャンセルされました。");
			}
			return answer == Chin.Comfirm.ComfirmResult.Yes || answer == Chin.Comfirm.ComfirmResult.All;
		}

		/// <summary>
		/// 上書き確認ダイアログをこのフォームの上にモーダルで表示します (フォームのスレッドで呼ぶこと)
		/// </summary>
		private Chin.Comfirm.ComfirmResult ShowComfirm(string message, string source, string dest) {
			Chin.Comfirm comfirm = new Chin.Comfirm(message, source, dest);
			comfirm.ShowDialog(this);
			comfirm.Dispose();
			return comfirm.Result;
		}

		/// <summary>
		/// ログ出力先とコピーログの両方に 1 行を書き込みます
		/// </summary>
		private void WriteLog(string source, string dest, string message) {
			// Each line has four tab-separated fields: time, source, destination and message.
			string line = System.DateTime.Now.ToString() + "\t" + source + "\t" + dest + "\t" + message;
			logOutput(line);
			logList.Add(line);
		}

		private delegate Chin.Comfirm.ComfirmResult ShowComfirmHandler(string message, string source, string dest);
	}
}
