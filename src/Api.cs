/*
 * Collects the Win32 message numbers and user32 and shell32 calls the player needs: sending
 * messages, accepting and reading dropped files, telling touch from mouse input, and packing or
 * unpacking the point in a message's lParam. MakeLParam and MakeLParmToPoint undo each other for
 * coordinates in the signed 16-bit range.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace StPlayer {
    static class Api {
        public enum WindowMessage {
            WM_GESTURE = 0x0119,
            WM_GESTURENOTIFY = 0x011A,
            WM_MOUSEMOVE = 0x0200,
            WM_LBUTTONDOWN = 0x0201,
            WM_LBUTTONUP = 0x0202,
            WM_LBUTTONDBLCLK = 0x0203,
            WM_RBUTTONDOWN = 0x0204,
            WM_DROPFILES = 0x0233,
        }

        [DllImport( "user32.dll" )]
        public static extern IntPtr SendMessage( IntPtr hWnd, int msg, uint wParam, int lParam );

        [DllImport( "user32.dll" )]
        private static extern IntPtr GetMessageExtraInfo();

        [DllImport( "shell32.dll" )]
        public static extern void DragAcceptFiles( IntPtr hWnd, bool accept );

        [DllImport( "shell32.dll", CharSet = CharSet.Unicode )]
        public static extern int DragQueryFile( IntPtr hDrop, int iFile, StringBuilder lpszFile, int cch );

        [DllImport( "shell32.dll" )]
        public static extern void DragFinish( IntPtr hDrop );

        /// <summary>
        /// Tells whether the current mouse message was made by a touch screen.
        /// </summary>
        public static bool IsTouchInput() {
            // Only the upper 24 bits are compared, and the low byte is masked off, so any value
            // there still counts as touch.
            return ((uint)GetMessageExtraInfo().ToInt64() & 0xFFFFFF00) == 0xFF515700;
        }

        public static Point MakeLParmToPoint( IntPtr lParam ) {
            int value = (int)lParam.ToInt64();
            // X is the low 16 bits and Y the high 16, each read as a signed short so that negative
            // coordinates survive: 0x0014000A gives (10, 20), and a low half of 0xFFFF gives X =
            // -1.
            return new Point( (short)(value & 0xffff), (short)(value >> 16) );
        }

        public static int MakeLParam( Point point ) {
            return (point.Y << 16) | (point.X & 0xffff);
        }
    }
}
