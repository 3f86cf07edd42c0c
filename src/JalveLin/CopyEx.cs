/*
 * Wraps one CopyFiles object, built in the constructor from all the settings. CopyEx forwards the
 * CopyFinished event, Copying, LOG and TranferSize to that object, and StartCopy runs it on a new
 * thread through Application.Run.
 */
using System;
using System.Threading;

namespace JalveLin
{
	public class CopyEx
	{
		string[] MyCopySource,MyCopyDest;
		bool MyUseIniFile;
		char[] MyOption;
		bool MyMove,MyWriteLog;
		string MyLogPath;
		bool MyWithAttribute;
		bool MyBackGround;
		string MyPattern;
		CopyFiles cf;
		
		public CopyEx(string[] CopySource,string[] CopyDest,bool UseIniFile,
			          char[] Option,bool MoveFile,bool _WriteLog,string LogPath,
					  bool WithAttribute,bool BackGround,string searchPattern)
		{
			MyCopySource = CopySource;
			MyCopyDest = CopyDest;
			MyUseIniFile = UseIniFile;
			MyOption = Option;
			MyMove = MoveFile;
			MyWriteLog = _WriteLog;
			MyLogPath = LogPath;
			MyWithAttribute = WithAttribute;
			MyBackGround = BackGround;
			MyPattern = searchPattern;
			cf = new CopyFiles(MyCopySource,MyCopyDest,MyUseIniFile,MyOption,
				               MyMove,MyWriteLog,MyLogPath,MyWithAttribute,
					           MyBackGround,MyPattern);
		}
		public event CopyFinishedEventHandler CopyFinished
		{
			add
			{
				cf.CopyFinished += value;
			}
			remove
			{
				cf.CopyFinished -= value;
			}
		}
		public bool Copying
		{
			get
			{
				return cf.Copying;
			}
		}
		public string[] LOG
		{
			get
			{
				return cf.LOG;
			}
		}
        public void StartCopy()
        {
            // The new thread is a foreground thread, so the process stays alive until
            // Application.Run returns. Each call starts another thread over the same cf.
            Thread thd = new Thread(Run);
            thd.Start();
        }
		public int TranferSize
		{
			get
			{
				return cf.TransferSize;
			}
			set
			{
				cf.TransferSize = value;
			}
		}
        public string Versiotn
        {
            get
            {
                return "Version 1.0.0\nCopyright(C) 2004 王小明";
            }
        }
		private void Run()
		{
			// Application.Run blocks, pumping messages on this thread until cf ends its message
			// loop.
			System.Windows.Forms.Application.Run(cf);
		}
	}
}
