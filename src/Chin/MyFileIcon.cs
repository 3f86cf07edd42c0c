using System;
using System.Drawing;
using System.Runtime.InteropServices;
namespace Chin
{
	public class MyFileIcon:IDisposable
	{
		/// <summary>
		/// Field order and string sizes must match the native SHFILEINFO, or the shell writes past
		/// the fields. 260 and 80 are the native fixed buffer lengths.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		private struct SHFILEINFO
		{
			
			public IntPtr hIcon;
			public int IconIndex;
			public int dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr,SizeConst=260)]// MAX_PATH
			public string DisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
			public string TypeName;
		}

		[DllImport("shell32", CharSet=CharSet.Auto)]
		private static extern int SHGetFileInfo(string pszPath, int dwFileAttributes, ref SHFILEINFO psfi,uint cbSizeFileInfo,uint uFlags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int DestroyIcon(IntPtr handle);

        [DllImport("kernel32", CharSet = CharSet.Auto)]
        private static extern int FormatMessage(int flags,IntPtr source,int messageId,int languageId,
        System.Text.StringBuilder buffer,uint size,int arguments);

        [DllImport("kernel32", CharSet = CharSet.Auto)]
        private static extern int GetLastError();
		
		private string xDisplayName,xTypeName;
		private string xFileName;
		private GetFileInfo xGetFileInfoFlags;
		private Icon xTheIcon;
		[Flags]
		public enum GetFileInfo
		{
			SHGFI_ICON=0x000000100,     // get icon
			SHGFI_DISPLAYNAME=0x000000200,     // get display name
			SHGFI_TYPENAME=0x000000400,     // get type name
			SHGFI_ATTRIBUTES=0x000000800,     // get attributes
			SHGFI_ICONLOCATION=0x000001000,     // get icon location
			SHGFI_EXETYPE=0x000002000,     // return exe type
			SHGFI_SYSICONINDEX=0x000004000,     // get system icon index
			SHGFI_LINKOVERLAY=0x000008000,     // put a link overlay on icon
			SHGFI_SELECTED=0x000010000,     // show icon in selected state
			SHGFI_ATTR_SPECIFIED=0x000020000,     // get only specified attributes
			/// <summary>
			/// This value is zero, so a large icon is returned whenever SHGFI_SMALLICON is not set.
			/// A HasFlag test for it is always true.
			/// </summary>
			SHGFI_LARGEICON=0x000000000,     // get large icon
			SHGFI_SMALLICON=0x000000001,     // get small icon
			SHGFI_OPENICON=0x000000002,     // get open icon
			SHGFI_SHELLICONSIZE=0x000000004,     // get shell size icon
			SHGFI_USEFILEATTRIBUTES=0x000000010,     // use passed dwFileAttribute
			SHGFI_ADDOVERLAYS=0x000000020,     // apply the appropriate overlays
			SHGFI_OVERLAYINDEX=0x000000040,     // Get the index of the overlay
		}
		public void Dispose()
		{
			if (xTheIcon != null)
			{
				xTheIcon.Dispose();
			}
		}

		public GetFileInfo Flags
		{
			get
			{
				return xGetFileInfoFlags;
			}
			set{xGetFileInfoFlags = value;}
		}

		public string FileName
		{
			get
			{
				return xFileName;
			}
			set{xFileName = value;}
		}
		public Icon TheIcon
		{
			get
			{
				return xTheIcon;
			}
		}

		/// <summary>
		/// Clears the previous results first, so after a failed call TheIcon is null and both names
		/// are empty.
		/// </summary>
		public void GetInfo()
		{
			if (xTheIcon != null)
			{
				xTheIcon.Dispose();
			}
			xTheIcon = null;
			xTypeName="";
			xDisplayName="";
			SHFILEINFO info = new SHFILEINFO();
			// The shell needs the marshalled size of the struct, not the managed size.
			uint infoSize = (uint) Marshal.SizeOf(info.GetType());
			// Zero file attributes are passed, so the shell reads the real path unless Flags
			// includes SHGFI_USEFILEATTRIBUTES.
			int result = SHGetFileInfo(xFileName,0,ref info,infoSize, (uint)xGetFileInfoFlags);
			if (result!=0)
			{
				// hIcon is filled only when SHGFI_ICON is among the flags.
				if (info.hIcon != IntPtr.Zero)
				{
					// Icon.FromHandle does not own the shell's handle, so TheIcon is an owned copy
					// that Dispose frees, and the shell's handle is destroyed here.
					xTheIcon = (Icon)Icon.FromHandle(info.hIcon).Clone();
					DestroyIcon(info.hIcon);
				}
				xTypeName=info.TypeName;
				xDisplayName=info.DisplayName;
				return;
			}
            int em = GetLastError();
            System.Console.WriteLine("Error {0}",em);
            System.Text.StringBuilder buf = new System.Text.StringBuilder(256);
            // 4608 is 0x1000 + 0x200, which is FORMAT_MESSAGE_FROM_SYSTEM combined with
            // FORMAT_MESSAGE_IGNORE_INSERTS.
            int ln = FormatMessage(4608,IntPtr.Zero,em,0,buf,256,0); // 0x00001000 | 0x00000200
            System.Console.WriteLine("Len {0} text {1}",ln,buf);
				
		}
		 
		
		/// <summary>
		/// The default flags ask for icon, display name, type name and attributes. The icon is
		/// large because SHGFI_SMALLICON is not set.
		/// </summary>
		public MyFileIcon()
		{
			xGetFileInfoFlags=GetFileInfo.SHGFI_ICON|GetFileInfo.SHGFI_DISPLAYNAME
				|GetFileInfo.SHGFI_TYPENAME|GetFileInfo.SHGFI_ATTRIBUTES;
		}
		public MyFileIcon(string fileName):this()
		{
			xFileName=fileName;
			GetInfo();
		}
		/// <summary>
		/// This does not chain to the default constructor, so the only flags used are those passed
		/// in.
		/// </summary>
		public MyFileIcon(string fileName,GetFileInfo flags)
		{
			xFileName = fileName;
			xGetFileInfoFlags=flags;
			GetInfo();
		}
}
}
