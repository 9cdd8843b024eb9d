/*
 * Declares P/Invoke entry points for extracting a file's associated icon from shell32 and
 * releasing it through user32.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Galnevex.WinForms
{
    /// <summary>
    /// SuppressUnmanagedCodeSecurity skips the runtime's permission stack walk on each native call.
    /// </summary>
    [SuppressUnmanagedCodeSecurity()]
    internal static class SafeNativeMethods
    {
        /// <summary>
        /// CharSet.Auto picks the Unicode entry point on Unicode platforms. The index is passed by
        /// ref so the native call can update it.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        internal static extern IntPtr ExtractAssociatedIcon(HandleRef hInst, StringBuilder iconPath, ref int index);

        /// <summary>
        /// A handle returned by ExtractAssociatedIcon should be released here.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DestroyIcon(IntPtr hIcon);
    }
}
