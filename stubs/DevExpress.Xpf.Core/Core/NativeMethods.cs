// Stand-in for DevExpress native helpers (DevExpress.Xpf.Core.NativeMethods, DevExpress.Office.PInvoke.Win32.RECT and
// DevExpress.Office.Internal.FontManager): the Win32 rectangle, GetWindowRect, and the installed font names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace DevExpress.Xpf.Core
{
    public static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public int Width => right - left;

            public int Height => bottom - top;
        }

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT rect);
    }
}

namespace DevExpress.Office.PInvoke.Win32
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        private int left;
        private int top;
        private int right;
        private int bottom;

        public int Left => left;

        public int Top => top;

        public int Width => right - left;

        public int Height => bottom - top;
    }
}

namespace DevExpress.Office.Internal
{
    public static class FontManager
    {
        public static IEnumerable<string> GetLocalizedFontNames()
        {
            return Fonts.SystemFontFamilies.Select(f => f.Source).OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase).ToList();
        }
    }
}
