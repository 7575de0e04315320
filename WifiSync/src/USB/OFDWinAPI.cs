/*
 * Shows the Win32 common open-file dialog through P/Invoke, limited by its filter to .dat files,
 * and hands the chosen path back to the caller. YMWS_OpenFileDialog fills an OpenFileName record
 * and calls GetOpenFileName from Comdlg32.dll. When that call returns true, the path the dialog
 * wrote into the record is appended to the caller's StringBuilder.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace WifiSync.USB
{
	public class OFDWinAPI
	{
		private static readonly int MAX_PATH = 260;
		private static readonly int OFN_FILEMUSTEXIST = 0x00001000;
		private static readonly int OFN_HIDEREADONLY = 0x00000004;

		[System.Runtime.InteropServices.DllImport("Comdlg32.dll", EntryPoint = "GetOpenFileName", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public static extern bool GetOpenFileName([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] OpenFileName ofn);

		/// <summary>
		/// Fields follow the order of the native OPENFILENAME structure, and sequential layout
		/// keeps that order when marshaled, so reordering or removing a field would shift every
		/// field after it.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public class OpenFileName
		{
			public int structSize = 0;
			public IntPtr hwndOwner = IntPtr.Zero;
			public IntPtr instance = IntPtr.Zero;
			public string filter = null;
			public string customFilter = null;
			public int maxCustFilter = 0;
			public int filterIndex = 0;
			public string file = null;
			public int maxFile = 0;
			public string fileTitle = null;
			public int maxFileTitle = 0;
			public string initialDir = null;
			public string title = null;
			public int flags = 0;
			public short fileOffset = 0;
			public short fileExtension = 0;
			public string defExt = null;
			public IntPtr custData = IntPtr.Zero;
			public IntPtr hook = IntPtr.Zero;
			public string templateName = null;
			public IntPtr reservedPtr = IntPtr.Zero;
			public int reservedInt = 0;
			public int flagsEx = 0;
		}

		public static bool YMWS_OpenFileDialog(IntPtr ptr, StringBuilder result, int size)
		{
			OpenFileName ofn = new OpenFileName();
			// The native call reads the record's size from this field, so it is set to the
			// marshaled size of this very class.
			ofn.structSize = Marshal.SizeOf(ofn);
			ofn.hwndOwner = ptr;
			// Win32 filters are description and pattern pairs, each ending in a null character,
			// with an extra null closing the list.
			ofn.filter = "名刺管理Export.datファイル(*.dat)\0*.dat\0\0";
			// A buffer of MAX_PATH null characters gives the dialog room to write the selected
			// path, and maxFile reports that capacity.
			ofn.file = new string(new char[MAX_PATH]);
			ofn.maxFile = ofn.file.Length;
			ofn.fileTitle = new string(new char[MAX_PATH]);
			ofn.maxFileTitle = ofn.fileTitle.Length;
			ofn.flags = OFN_FILEMUSTEXIST | OFN_HIDEREADONLY;
			ofn.defExt = "dat";

			bool ret = GetOpenFileName(ofn);

			// A cancelled or failed dialog returns false and leaves result untouched.
			if (ret)
			{
				result.Append(ofn.file);
			}

			return ret;
		}
	}
}
