/*
 * Runs a file copy job in a progress window: the constructor checks and normalizes the source and
 * destination paths, picks a log sink, and builds a worker thread running DoCopy, and the Load
 * handler starts it. Copying happens off the UI thread, so CopyFile pushes every label and
 * progress-bar update through Invoke. The worker and the UI thread share the canceled flag and the
 * open sourceStream/destStream fields, which lets the cancel button stop the copy and delete a
 * half-written destination file. When the form closes, the log is closed and CopyFinished reports
 * Cancel, Error or Normal.
 */
namespace JalveLin {
	/// <summary>
	/// CopyFiles の概要の説明です。
	/// </summary>
	public sealed partial class CopyFiles : System.Windows.Forms.Form {
		//変数定義
		private CopyFiles.LogOutput						logOutput;							// ログ出力先
		/// <summary>
		/// Backing delegate for the CopyFinished event; CopyFiles_Closed invokes it with a null
		/// sender.
		/// </summary>
		private CopyFinishedEventHandler				copyFinished;
		/// <summary>
		/// Options 0 to 4 are set from the Option chars, where '1' means true; UseIniFile forces 0
		/// and 4 on and the rest off, and background mode then forces option 0 off.
		/// </summary>
		private bool									copyOption0;
		private bool									copyOption1;
		private bool									copyOption2;
		private bool									copyOption3;
		private bool									copyOption4;
		private string									filePattern;						// 検索パターン
		/// <summary>
		/// Exposed through Copying; cleared in the constructor and again when the form closes.
		/// </summary>
		private bool									copying;
		private bool									withAttribute;						// 属性を保持するかどうか
		private bool									backGround;							// バックグラウンド実行
		private bool									moveFile;							// 移動モード
		private string[]								copySource;							// コピー元
		private string[]								copyDest;							// コピー先
		private System.IO.StreamWriter					logStream;							// ログファイル
		private System.Threading.Thread					copyThread;							// コピースレッド
		/// <summary>
		/// Bytes per read in CopyFile and the divisor for the per-file progress maximum; defaults
		/// to 80 KB and must stay above zero.
		/// </summary>
		private int										transferSize;						// 転送サイズ
		/// <summary>
		/// Set by the cancel button on the UI thread and polled by CopyFile between chunks; also
		/// selects the Cancel reason when the form closes.
		/// </summary>
		private bool									canceled;							// キャンセルされたか
		private bool									errorOccurred;						// エラーが発生したか
		/// <summary>
		/// Held in fields rather than locals so buttonCancel_Click can close them and delete the
		/// partial destination file.
		/// </summary>
		private System.IO.FileStream					sourceStream;
		private System.IO.FileStream					destStream;
		/// <summary>
		/// Cleared only when a source and destination overlap; Load then closes the form and Closed
		/// skips the CopyFinished event.
		/// </summary>
		private bool									initialized;						// 初期化に成功したか
		private System.Collections.ArrayList			logList;							// コピーログ
		private System.Windows.Forms.Label				label1;								// SRCパス・ファイル名表示
		private System.Windows.Forms.Label				label2;								// DESTパス・ファイル名表示
		private System.Windows.Forms.Label				lblSRC;								// コピー元ファイル名
		private System.Windows.Forms.Label				lblDEST;							// コピー先ファイル名
		private System.Windows.Forms.ProgressBar		progressBarJobs;					// ジョブ進捗バー
		private System.Windows.Forms.ProgressBar		progressBarPersent;					// ファイルファイル進捗バー
		private System.Windows.Forms.Button				buttonCancel;						// キャンセルボタン
		private System.Windows.Forms.CheckBox			checkBoxClose;						// 終了後ウィンドウを自動的に閉じるかどうか
		private System.Windows.Forms.Label				labelPersent;						// ファイルパーセント表示
		private System.Windows.Forms.Label				label3;								// ファイルサイズ表示
		private System.Windows.Forms.Label				labelFileSize;						// ファイルサイズ値表示
		private System.Windows.Forms.Label				label5;								// 進捗表示
		private System.Windows.Forms.Label				labelJobs;							// ジョブ進捗表示
		private System.Windows.Forms.ToolTip			toolTip1;							// ツールチップ
		private System.Windows.Forms.Label				labelFileCount;						// ファイル数表示
		private System.Windows.Forms.ProgressBar		progressBarTargetFolder;			// 対象フォルダ進捗バー
		private System.Windows.Forms.Label				labelTargetFolder;					// 対象フォルダ数表示
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer		components;

		/// <summary>
		/// コピー終了時に発生します。
		/// </summary>
		public event CopyFinishedEventHandler CopyFinished {
			// Synchronized locks the instance, so adding and removing handlers from different
			// threads cannot lose a subscription.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				copyFinished += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				copyFinished -= value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the CopyFiles class.
		/// </summary>
		/// <param name="CopySource">コピー元</param>
		/// <param name="CopyDest">コピー先</param>
		/// <param name="UseIniFile">INI ファイルに従うか</param>
		/// <param name="Option">コピーオプション</param>
		/// <param name="MoveFile">移動モード</param>
		/// <param name="_WriteLog">ログ記録を実行するか</param>
		/// <param name="LogPath">ログの保存先</param>
		/// <param name="WithAttribute">属性を保持するかどうか</param>
		/// <remarks>
		/// コピーオプションは必ず有効にしてください
		/// <hr/>
		/// UseIniFile が true の場合はコピーオプションの指定は無視されます
		/// </remarks>
		public CopyFiles(string [] CopySource, string [] CopyDest, bool UseIniFile, char [] Option, bool MoveFile, bool _WriteLog, string LogPath, bool WithAttribute, bool BackGround, string searchPattern) {
			// Set first so that only the overlap checks below clear it; every other validation
			// failure throws instead.
			initialized = true;

			// メンバーの初期化
			if(_WriteLog && LogPath != "") {
				try {
					// A bare file name is checked against the current folder. GetFullPath can throw
					// on a malformed path, and the catch turns that into the same "folder missing"
					// IOException.
					if(!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(LogPath)))) {
						throw new System.IO.IOException("ログを保存するフォルダが存在しません。");
					}
				} catch {
					throw new System.IO.IOException("ログを保存するフォルダが存在しません。");
				}
			}

			// Null and empty lists are rejected before any path is touched.
			if(CopySource == null || CopyDest == null) {
				throw new System.Exception("コピー元、またはコピー先が指定されていません。");
			}
			if(CopySource.Length == 0 || CopyDest.Length == 0) {
				throw new System.Exception("コピー元、またコピー先が指定されていません。");
			}
			// Each source may be a file or a folder, but each destination must be an existing
			// folder.
			for(int i = 0 ; i < CopySource.Length ; ++i) {
				if(!System.IO.Directory.Exists(CopySource[i]) && !System.IO.File.Exists(CopySource[i]))
					throw new System.IO.IOException("存在しないコピー元が指定されました。");
			}
			for(int i = 0 ; i < CopyDest.Length ; ++i) {
				if(!System.IO.Directory.Exists(CopyDest[i]))
					throw new System.IO.IOException("存在しないコピー先が指定されました。");
			}

			// Iniファイルを使う？
			if(UseIniFile) {
				copyOption0 = true;
				copyOption1 = false;
				copyOption2 = false;
				copyOption3 = false;
				copyOption4 = true;
			} else {
				// オプションチェック
				if(Option == null) {
					throw new System.ArgumentException("コピーオプションの指定に間違いがあります。");
				}
				// Option needs exactly five chars, and any char other than '1' counts as false;
				// for example "10001" turns on options 0 and 4 only.
				if(Option.Length != 5) {
					throw new System.ArgumentException("コピーオプションの指定に間違いがあります。");
				}
				copyOption0 = Option[0] == '1';
				copyOption1 = Option[1] == '1';
				copyOption2 = Option[2] == '1';
				copyOption3 = Option[3] == '1';
				copyOption4 = Option[4] == '1';
			}

			copying = false;
			filePattern = searchPattern;
			withAttribute = WithAttribute;
			backGround = BackGround;
			// Applied after the option source is chosen, so background mode overrides both the INI
			// defaults and Option.
			if(backGround) {
				copyOption0 = false;
			}
			moveFile = MoveFile;
			errorOccurred = false;

			// ログ出力をするかしないか
			if(_WriteLog) {
				// ログ出力
				if(LogPath != "") {
					// ファイルはShift-Jisで保存
					logStream = new System.IO.StreamWriter(new System.IO.FileStream(LogPath, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write, System.IO.FileShare.Read), System.Text.Encoding.GetEncoding("shift_jis"));
					// The file stream above uses CreateNew, so an existing log file makes the
					// constructor throw; the delegate chosen here lets every caller log without
					// checking the mode.
					logOutput = new CopyFiles.LogOutput(WriteLogFile);
				} else {
					logStream = null;
					// Logging requested with an empty LogPath goes to the console.
					logOutput = new CopyFiles.LogOutput(WriteLogConsole);
				}
			} else {
				logStream = null;
				logOutput = new CopyFiles.LogOutput(WriteLogNone);
			}

			//
			// Windows フォーム デザイナ サポート コードは、
			// このメンバを必要とします。
			//
			InitializeComponent();

			//
			for(int i = 0 ; i < CopySource.Length ; ++i) {
				// Doubled backslashes collapse while a leading UNC "\\" is kept, and a trailing
				// backslash is dropped; for example @"\\srv\\share\dir\" becomes
				// @"\\srv\share\dir". The caller's arrays are rewritten in place.
				if(CopySource[i].StartsWith(@"\\")) {
					CopySource[i] = @"\\" + CopySource[i].Substring(2).Replace(@"\\", @"\");
				} else {
					CopySource[i] = CopySource[i].Replace(@"\\", @"\");
				}
				if(CopySource[i].EndsWith(@"\")) {
					CopySource[i] = CopySource[i].Substring(0, CopySource[i].Length - 1);
				}
			}
			for(int i = 0 ; i < CopyDest.Length ; ++i) {
				if(CopyDest[i].StartsWith(@"\\")) {
					CopyDest[i] = @"\\" + CopyDest[i].Substring(2).Replace(@"\\", @"\");
				} else {
					CopyDest[i] = CopyDest[i].Replace(@"\\", @"\");
				}
				if(CopyDest[i].EndsWith(@"\")) {
					CopyDest[i] = CopyDest[i].Substring(0, CopyDest[i].Length - 1);
				}
			}

			//元と先が同じフォルダのときはエラー
			for(int i = 0 ; i < CopySource.Length ; ++i) {
				for(int j = 0 ; j < CopyDest.Length ; ++j) {
					//元と先が同じフォルダのときはエラー
					{
						// An exact match shows a warning and returns before the thread is created,
						// so Load will close the form.
						if(CopySource[i] == CopyDest[j]) {
							System.Windows.Forms.MessageBox.Show(this, "コピー元とコピー先を同じフォルダに設定できません。", "CopyEx", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
							initialized = false;
							return;
						}
					}
					// ドライブ直下指定の場合
					if(CopySource[i].EndsWith(":", System.StringComparison.CurrentCulture)) {
						if(CopyDest[j].StartsWith(CopySource[i])) {
							System.Windows.Forms.MessageBox.Show(this, "コピー先がコピー元のサブフォルダです、コピーできません。", "CopyEx", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning
							);
							initialized = false;
							return;
						}
					}
					// ディレクトリ指定の場合
					else if(System.IO.Directory.Exists(CopySource[i])) {
						// 書き出し先が書き出し元のサブフォルダならエラー
						// コピー先がコピー元フォルダから始まってて
						//コピー元の次の文字がスラッシュなら
						//サブフォルダなのでコピー不可
						if(CopyDest[j].StartsWith(CopySource[i]) && CopyDest[j].Substring(CopySource[i].Length, 1) == @"\" && CopySource[i].Length < CopyDest[j].Length) {
							// Reached when the destination starts with the source folder followed
							// by a backslash: source C:\Data with destination C:\Data\Sub is
							// rejected, while C:\Data2 fails the backslash test and is allowed.
							System.Windows.Forms.MessageBox.Show(this, "コピー先がコピー元のサブフォルダです、コピーできません。", "CopyEx", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
							initialized = false;
							return;
						}
					}
				}
			}
			//

			//Class and thread initialization
			logList = new System.Collections.ArrayList();

			copySource = CopySource;
			copyDest = CopyDest;
			// 80 KB is 81920 bytes.
			transferSize = 1024 * 80; // デフォルトは80KB
			canceled = false;

			sourceStream = null;
			destStream = null;

			// The thread is only created here; CopyFiles_Load starts it once the window is set up.
			copyThread = new System.Threading.Thread(new System.Threading.ThreadStart(DoCopy));
			copyThread.Name = "CopyFiles";
			copyThread.Priority = System.Threading.ThreadPriority.Highest;
		}
		#region 変数公開
		public bool Copying {
			get {
				return copying;
			}
		}

		/// <summary>
		/// コピーログの配列を返します。
		/// </summary>
		public string[] LOG {
			get {
				// Returns a copy of the log, so later entries do not change an array the caller
				// already holds; CopyTo needs every element to be a string.
				string[] retstr = new string[logList.Count];
				logList.CopyTo(retstr);
				return retstr;
			}
		}

		/// <summary>
		/// 転送サイズ
		/// </summary>
		public int TransferSize {
			get {
				return transferSize;
			}
			set {
				// Zero is rejected because CopyFile divides the stream length by this value to set
				// the progress maximum.
				if(value <= 0) {
					throw new System.Exception("サイズを 0 以下に設定できません。");
				}
				transferSize = value;
			}
		}
		#endregion

		//関数定義
		private void CopyFiles_Load(object sender, System.EventArgs e) {
			// The button text is switched first because CopyFiles_Closing refuses to close while
			// it reads "キャンセル".
			if(!initialized) {
				buttonCancel.Text = "閉じる";
				Close();
				return;
			}
			if(!backGround) {
				Show();
			} else {
				// Background mode hides the window, takes it off the taskbar, moves it off screen
				// and ticks auto-close; CopyFiles_Activated repeats this in case activation shows
				// the window again.
				Hide();
				ShowInTaskbar = false;
				Left = -99999;
				checkBoxClose.Checked = true;
			}
			Activate();

			// Started last, after the window state is settled, because the worker immediately
			// begins invoking onto these controls.
			copyThread.Start();
		}

		/// <summary>
		/// 使用されているリソースに対してクリーンアップを実行します。
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CopyFiles));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.lblSRC = new System.Windows.Forms.Label();
			this.lblDEST = new System.Windows.Forms.Label();
			this.progressBarJobs = new System.Windows.Forms.ProgressBar();
			this.progressBarPersent = new System.Windows.Forms.ProgressBar();
			this.labelPersent = new System.Windows.Forms.Label();
			this.labelJobs = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.checkBoxClose = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.labelFileSize = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.labelFileCount = new System.Windows.Forms.Label();
			this.progressBarTargetFolder = new System.Windows.Forms.ProgressBar();
			this.labelTargetFolder = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(32, 184);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(92, 15);
			this.label1.TabIndex = 0;
			this.label1.Text = "コピー元ファイル名";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(32, 240);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(92, 15);
			this.label2.TabIndex = 0;
			this.label2.Text = "コピー先ファイル名";
			// 
			// lblSRC
			// 
			this.lblSRC.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte) (128)));
			this.lblSRC.ForeColor = System.Drawing.Color.BlueViolet;
			this.lblSRC.Location = new System.Drawing.Point(24, 200);
			this.lblSRC.Name = "lblSRC";
			this.lblSRC.Size = new System.Drawing.Size(544, 32);
			this.lblSRC.TabIndex = 1;
			this.lblSRC.MouseHover += new System.EventHandler(this.lblSRC_MouseHover);
			// 
			// lblDEST
			// 
			this.lblDEST.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte) (128)));
			this.lblDEST.ForeColor = System.Drawing.Color.OrangeRed;
			this.lblDEST.Location = new System.Drawing.Point(24, 256);
			this.lblDEST.Name = "lblDEST";
			this.lblDEST.Size = new System.Drawing.Size(544, 32);
			this.lblDEST.TabIndex = 1;
			this.lblDEST.MouseHover += new System.EventHandler(this.lblDEST_MouseHover);
			// 
			// progressBarJobs
			// 
			this.progressBarJobs.Location = new System.Drawing.Point(24, 48);
			this.progressBarJobs.Name = "progressBarJobs";
			this.progressBarJobs.Size = new System.Drawing.Size(544, 16);
			this.progressBarJobs.TabIndex = 2;
			// 
			// progressBarPersent
			// 
			this.progressBarPersent.Location = new System.Drawing.Point(24, 376);
			this.progressBarPersent.Name = "progressBarPersent";
			this.progressBarPersent.Size = new System.Drawing.Size(544, 16);
			this.progressBarPersent.TabIndex = 2;
			// 
			// labelPersent
			// 
			this.labelPersent.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte) (128)));
			this.labelPersent.Location = new System.Drawing.Point(106, 335);
			this.labelPersent.Name = "labelPersent";
			this.labelPersent.Size = new System.Drawing.Size(432, 24);
			this.labelPersent.TabIndex = 3;
			// 
			// labelJobs
			// 
			this.labelJobs.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte) (128)));
			this.labelJobs.Location = new System.Drawing.Point(24, 22);
			this.labelJobs.Name = "labelJobs";
			this.labelJobs.Size = new System.Drawing.Size(552, 26);
			this.labelJobs.TabIndex = 4;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(440, 408);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(128, 24);
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "キャンセル";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// checkBoxClose
			// 
			this.checkBoxClose.Checked = true;
			this.checkBoxClose.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxClose.Location = new System.Drawing.Point(16, 400);
			this.checkBoxClose.Name = "checkBoxClose";
			this.checkBoxClose.Size = new System.Drawing.Size(128, 24);
			this.checkBoxClose.TabIndex = 6;
			this.checkBoxClose.Text = "処理終了後自動で画面を閉じる";
			this.checkBoxClose.Visible = false;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(32, 309);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(68, 15);
			this.label3.TabIndex = 3;
			this.label3.Text = "ファイルサイズ";
			// 
			// labelFileSize
			// 
			this.labelFileSize.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte) (128)));
			this.labelFileSize.Location = new System.Drawing.Point(106, 307);
			this.labelFileSize.Name = "labelFileSize";
			this.labelFileSize.Size = new System.Drawing.Size(432, 24);
			this.labelFileSize.TabIndex = 3;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(63, 337);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(37, 15);
			this.label5.TabIndex = 3;
			this.label5.Text = "進\u3000捗";
			// 
			// labelFileCount
			// 
			this.labelFileCount.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte) (128)));
			this.labelFileCount.Location = new System.Drawing.Point(24, 144);
			this.labelFileCount.Name = "labelFileCount";
			this.labelFileCount.Size = new System.Drawing.Size(488, 24);
			this.labelFileCount.TabIndex = 7;
			this.labelFileCount.Text = "3 個のファイル中 1 をコピーしました";
			// 
			// progressBarTargetFolder
			// 
			this.progressBarTargetFolder.Location = new System.Drawing.Point(24, 101);
			this.progressBarTargetFolder.Name = "progressBarTargetFolder";
			this.progressBarTargetFolder.Size = new System.Drawing.Size(544, 16);
			this.progressBarTargetFolder.TabIndex = 2;
			// 
			// labelTargetFolder
			// 
			this.labelTargetFolder.Font = new System.Drawing.Font("MS UI Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte) (128)));
			this.labelTargetFolder.Location = new System.Drawing.Point(24, 75);
			this.labelTargetFolder.Name = "labelTargetFolder";
			this.labelTargetFolder.Size = new System.Drawing.Size(552, 26);
			this.labelTargetFolder.TabIndex = 8;
			// 
			// CopyFiles
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(594, 448);
			this.Controls.Add(this.labelTargetFolder);
			this.Controls.Add(this.labelFileCount);
			this.Controls.Add(this.checkBoxClose);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.labelJobs);
			this.Controls.Add(this.labelPersent);
			this.Controls.Add(this.progressBarJobs);
			this.Controls.Add(this.lblSRC);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblDEST);
			this.Controls.Add(this.progressBarPersent);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.labelFileSize);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.progressBarTargetFolder);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "CopyFiles";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "CopyEx";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.CopyFiles_Closing);
			this.Load += new System.EventHandler(this.CopyFiles_Load);
			this.Closed += new System.EventHandler(this.CopyFiles_Closed);
			this.Activated += new System.EventHandler(this.CopyFiles_Activated);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// キャンセル／閉じるボタン
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e) {
			// The button has two roles, chosen by its text; "閉じる" means the copy is no longer
			// running, so it simply closes.
			if(buttonCancel.Text == "閉じる") {
				Close();
				return;
			}
			// The text change lets CopyFiles_Closing allow the Close below; any exception from
			// aborting or joining the worker is ignored.
			Hide();
			buttonCancel.Text = "閉じる";
			canceled = true;
			try {
				copyThread.Abort();
				copyThread.Join();
			} catch {
			}
			// コピー途中のファイルを削除
			if(sourceStream != null && destStream != null) {
				try {
					sourceStream.Close();
					destStream.Close();
					System.IO.File.Delete(destStream.Name);
				} catch {
				}
			}
			// Goes through whichever sink the constructor chose: file, console or nothing.
			logOutput(System.DateTime.Now.ToString() + "\t\t\tユーザーによりキャンセルされました。");
			Close();
		}

		/// <summary>
		/// 1 ファイルをコピーするルーチン
		/// </summary>
		/// <returns>0: 正常終了 1: エラー 2: キャンセル</returns>
		private int CopyFile(string sourceFile, string destFile, out System.Exception error) {
			// Returns 0 for success and 1 for an exception, which is passed out through error. The
			// loop below returns 2 on cancel.
			int result = 0;
			// The fields are reset so the cancel handler sees no open file until both streams are
			// opened below.
			error = null;
			byte[] buffer = new byte[transferSize];
			sourceStream = null;
			destStream = null;

			Chin.Utils.mySetLabelText setLabelText = new Chin.Utils.mySetLabelText(Chin.Utils.SetLabelText);
			// This runs on the copy thread, so every control update is marshalled to the UI thread
			// through Invoke.
			progressBarPersent.Invoke(new Chin.Utils.mySetProgressValue(Chin.Utils.SetProgressValue), new object[] { progressBarPersent, 0 });
			labelPersent.Invoke(setLabelText, new object[] { labelPersent, "" });

			try {
				sourceStream = new System.IO.FileStream(sourceFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
				// CreateNew makes an existing destination file throw, which the catch turns into
				// result 1.
				destStream = new System.IO.FileStream(destFile, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write, System.IO.FileShare.None);

				lblSRC.Invoke(setLabelText, new object[] { lblSRC, sourceFile });
				lblDEST.Invoke(setLabelText, new object[] { lblDEST, destFile });
				// The maximum is the chunk count plus one: 200000 bytes / 81920 gives 2, so the
				// maximum is 3, and the three reads of 81920, 81920 and 36160 bytes bring the bar
				// to 3.
				progressBarPersent.Invoke(new Chin.Utils.mySetProgressMax(Chin.Utils.SetProgressMax), new object[] { progressBarPersent, (int)(sourceStream.Length / transferSize) + 1 });

				long copiedSize = 0;
				long fileSize = sourceStream.Length;

				// ファイルサイズ表示 (KB 単位で切り上げ)
				string sizeText;
				// Sizes round up to whole KB: 1500 bytes shows "2 KB", 2048 shows "2 KB" and 0
				// shows "0 KB".
				if(fileSize == 0) {
					sizeText = "0 KB";
				} else if(fileSize % 1024 == 0) {
					sizeText = (fileSize / 1024).ToString("#,##0") + " KB";
				} else {
					sizeText = (fileSize / 1024 + 1).ToString("#,##0") + " KB";
				}
				labelFileSize.Invoke(setLabelText, new object[] { labelFileSize, sizeText });

				int readSize;
				// Cancel is checked after each read and before its write; returning 2 skips the
				// closing block below, so the streams are closed here.
				while((readSize = sourceStream.Read(buffer, 0, buffer.Length)) > 0) {
					if(canceled) {
						sourceStream.Close();
						destStream.Close();
						return 2;
					}
					destStream.Write(buffer, 0, readSize);
					copiedSize += readSize;
					progressBarPersent.Invoke(new Chin.Utils.mySetProgressValuePlus(Chin.Utils.SetProgressValuePlus), new object[] { progressBarPersent });
					// The percentage divides by fileSize, but an empty file never enters the loop,
					// so this line never divides by zero.
					labelPersent.Invoke(setLabelText, new object[] { labelPersent, copiedSize.ToString("#,##0") + " / " + fileSize.ToString("#,##0") + " Bytes  ( " + ((float)copiedSize / fileSize * 100f).ToString("0") + "% )" });
				}

				// The final update forces 100%, and the bar is set to its maximum whatever the
				// chunk arithmetic gave.
				labelPersent.Invoke(setLabelText, new object[] { labelPersent, copiedSize.ToString("#,##0") + " / " + fileSize.ToString("#,##0") + " Bytes  ( 100% )" });
				labelFileSize.Invoke(setLabelText, new object[] { labelFileSize, sizeText });
				progressBarPersent.Invoke(new Chin.Utils.mySetProgressValue(Chin.Utils.SetProgressValue), new object[] { progressBarPersent, progressBarPersent.Maximum });
			} catch(System.Exception ex) {
				result = 1;
				error = ex;
			}
			// The fields are nulled after closing so a later cancel does not delete a file that
			// was copied completely.
			if(sourceStream != null) {
				sourceStream.Close();
			}
			if(destStream != null) {
				destStream.Close();
			}
			sourceStream = null;
			destStream = null;
			return result;
		}

		//system functions
		/// <summary>
		/// 指定されたフォルダ以下すべての属性を標準に戻します
		/// </summary>
		private void SetNormalAttributes(string targetFolder) {
			// The root's attributes are set outside any catch, so a failure there reaches the
			// caller; below it, the traversal is breadth-first with a queue.
			System.IO.DirectoryInfo TargetFolderInfo = new System.IO.DirectoryInfo(targetFolder);

			// 自分のディレクトリの属性の変更
			TargetFolderInfo.Attributes = System.IO.FileAttributes.Normal;

			System.IO.DirectoryInfo[] directories;
			System.IO.FileInfo[] files;
			System.Collections.Queue queue = new System.Collections.Queue();

			queue.Enqueue(targetFolder);

			while(queue.Count > 0) {
				string queueFolder = queue.Dequeue() as string;
				try {
					directories = (new System.IO.DirectoryInfo(queueFolder)).GetDirectories();
					files = (new System.IO.DirectoryInfo(queueFolder)).GetFiles();
					// A file whose attributes cannot be changed is skipped, and a folder that
					// cannot be listed drops its whole subtree without error.
					foreach(System.IO.FileInfo file in files) {
						try {
							file.Attributes = System.IO.FileAttributes.Normal;
						} catch {
						}
					}
					foreach(System.IO.DirectoryInfo dir in directories) {
						try {
							dir.Attributes = System.IO.FileAttributes.Normal;
						} catch {
						}
						queue.Enqueue(dir.FullName);
					}
				} catch(System.Exception) {
				}
			}
		}

		/// <summary>
		/// ファイル数を数えるルーチン
		/// </summary>
		private long CountFiles(string TargetFolder) {
			// Counts files matching filePattern in a breadth-first walk; subfolders are always
			// descended whatever the pattern, and any listing failure returns -2.
			int count = 0;

			System.IO.DirectoryInfo[] directories;
			System.IO.FileInfo[] files;
			System.Collections.Queue queue = new System.Collections.Queue();

			queue.Enqueue(TargetFolder);

			while(queue.Count > 0) {
				string queueFolder = queue.Dequeue() as string;
				// ディレクトリ一覧を取得
				try {
					directories = (new System.IO.DirectoryInfo(queueFolder)).GetDirectories();
					files = (new System.IO.DirectoryInfo(queueFolder)).GetFiles(filePattern);
					foreach(System.IO.FileInfo file in files) {
						++count;
					}
					foreach(System.IO.DirectoryInfo dir in directories) {
						queue.Enqueue(dir.FullName);
					}
				} catch(System.Exception) {
					return -2;
				}
			}
			return count;
		}

		/// <summary>
		/// ファイル数とフォルダ数を数えるルーチン
		/// </summary>
		private long CountEntries(string TargetFolder) {
			// Counts matching files plus every subfolder below the root, but not the root itself:
			// a root holding 2 matching files and one subfolder with 3 more gives 2 + 1 + 3 = 6;
			// any failure returns -2.
			int count = 0;

			System.IO.DirectoryInfo[] directories;
			System.IO.FileInfo[] files;
			System.Collections.Queue queue = new System.Collections.Queue();

			queue.Enqueue(TargetFolder);

			try {
				while(queue.Count > 0) {
					string queueFolder = queue.Dequeue() as string;
					// ディレクトリ一覧を取得
					directories = (new System.IO.DirectoryInfo(queueFolder)).GetDirectories();
					files = (new System.IO.DirectoryInfo(queueFolder)).GetFiles(filePattern);
					foreach(System.IO.FileInfo file in files) {
						++count;
					}
					foreach(System.IO.DirectoryInfo dir in directories) {
						++count;
						queue.Enqueue(dir.FullName);
					}
				}
			} catch(System.Exception) {
				return -2;
			}
			return count;
		}

		/// <summary>
		/// ログに出力を行なう処理
		/// </summary>
		private void WriteLogFile(string str) {
			// Chosen only when a log path was given, so logStream is open whenever this runs.
			logStream.WriteLine(str);
		}

		private void WriteLogConsole(string str) {
			System.Console.WriteLine(str);
		}

		private void WriteLogNone(string str) {
		}

		/// <summary>
		/// close try
		/// </summary>
		private void CopyFiles_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// Closing is refused while the button reads "キャンセル"; the cancel path and Load switch
			// it to "閉じる" to allow closing.
			e.Cancel = buttonCancel.Text == "キャンセル";
		}

		private void CopyFiles_Closed(object sender, System.EventArgs e) {
			// The log is closed first, even when initialization failed.
			if(logStream != null) {
				logStream.Close();
			}
			// A form that failed the overlap checks closes without raising CopyFinished.
			if(!initialized) {
				return;
			}
			copying = false;
			// コピー終了可の場合
			if(copyFinished != null) {
				CopyFileEventArgs args;
				// Cancel takes priority over Error, and Error over Normal.
				if(canceled == true) {
					args = new CopyFileEventArgs(CopyFinishedReason.Cancel);
				} else if(errorOccurred == true) {
					args = new CopyFileEventArgs(CopyFinishedReason.Error);
				} else {
					args = new CopyFileEventArgs(CopyFinishedReason.Normal);
				}
				copyFinished(null, args);
			}
		}

		private void lblSRC_MouseHover(object sender, System.EventArgs e) {
			// Hovering sets the tooltip to the label's current path; an empty label gets no
			// tooltip.
			if(lblSRC.Text != "") {
				toolTip1.SetToolTip(lblSRC, lblSRC.Text);
			}
		}

		private void lblDEST_MouseHover(object sender, System.EventArgs e) {
			if(lblDEST.Text != "") {
				toolTip1.SetToolTip(lblDEST, lblDEST.Text);
			}
		}

		private void CopyFiles_Activated(object sender, System.EventArgs e) {
			// Re-applies the hidden, off-screen state each time the form is activated in
			// background mode.
			if(backGround) {
				Hide();
				ShowInTaskbar = false;
				Left = -99999;
				checkBoxClose.Checked = true;
			}
		}

		/// <summary>
		/// Signature shared by WriteLogFile, WriteLogConsole and WriteLogNone, one of which the
		/// constructor binds to logOutput.
		/// </summary>
		private delegate void LogOutput(string str);
	}
}
