/*
 * Lays out, as a class, the parameter record of the Win32 common file dialogs, with an empty
 * subclass that keeps that layout for saving; the fields must stay in this order, and nothing may
 * be added between them.
 */
using System;
using System.Runtime.InteropServices;

namespace Common
{
    /// <summary>
    /// Win32's OPENFILENAME, field for field in its order, as GetOpenFileName and GetSaveFileName
    /// read it by position.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public class OpenFileDlg
    {
        /// <summary>
        /// The dialogs reject the record unless this holds its marshaled size, such as
        /// Marshal.SizeOf of the instance; left at 0, the call fails.
        /// </summary>
        public int structSize = 0;
        public IntPtr dlgOwner = IntPtr.Zero;
        public IntPtr instance = IntPtr.Zero;
        public String filter = null;
        public String customFilter = null;
        public int maxCustFilter = 0;
        public int filterIndex = 0;
        public String file = null;
        public int maxFile = 0;
        public String fileTitle = null;
        public int maxFileTitle = 0;
        public String initialDir = null;
        public String title = null;
        public int flags = 0;
        public short fileOffset = 0;
        public short fileExtension = 0;
        public String defExt = null;
        public IntPtr custData = IntPtr.Zero;
        public IntPtr hook = IntPtr.Zero;
        public String templateName = null;
        public IntPtr reservedPtr = IntPtr.Zero;
        public int reservedInt = 0;
        public int flagsEx = 0;
    }

    /// <summary>The same layout, for the save dialog.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public class SaveFileDlg : OpenFileDlg
    {
    }
}
