/*
 * Turns Windows touch gestures into player actions through user32 interop. HandleGestureNotify
 * enables all gestures on a window. Gesture messages then go to HandleMovieGesture or
 * HandleBackPanelGesture, which read the LParam handle through GetInfo and call back into MainForm
 * to seek, toggle playback or move the window. The back-panel pan keeps its previous position in
 * _lastPoint between messages, so its deltas depend on each pan starting with a begin message.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace StPlayer {
    class Gesture {
        /// <summary>
        /// Gesture IDs and flags use the values Windows defines; only pan and two-finger tap are
        /// acted on.
        /// </summary>
        private const int GID_PAN = 4;
        private const int GID_TWOFINGERTAP = 6;
        private const int GF_BEGIN = 1;
        private const int GF_END = 4;

        [StructLayout( LayoutKind.Sequential )]
        private struct GESTURECONFIG {
            public int dwID;
            public int dwWant;
            public int dwBlock;
        }

        [StructLayout( LayoutKind.Sequential )]
        private struct GESTUREINFO {
            public int cbSize;
            public int dwFlags;
            public int dwID;
            public IntPtr hwndTarget;
            public short x;
            public short y;
            public int dwInstanceID;
            public int dwSequenceID;
            public ulong ullArguments;
            public int cbExtraArgs;
        }

        [DllImport( "user32.dll" )]
        private static extern bool SetGestureConfig( IntPtr hWnd, int dwReserved, int cIDs,
            ref GESTURECONFIG pGestureConfig, int cbSize );

        [DllImport( "user32.dll" )]
        private static extern bool GetGestureInfo( IntPtr hGestureInfo, ref GESTUREINFO pGestureInfo );

        /// <summary>
        /// Screen position of the previous back-panel pan message, set by every pan message
        /// including the begin one.
        /// </summary>
        private Point _lastPoint;

        /// <summary>
        /// Asks Windows for all gestures on the window.
        /// </summary>
        public void HandleGestureNotify( IntPtr hWnd, ref Message m ) {
            GESTURECONFIG config = new GESTURECONFIG { dwWant = 1 }; // GC_ALLGESTURES
            SetGestureConfig( hWnd, 0, 1, ref config, Marshal.SizeOf( config ) );
        }

        /// <summary>
        /// A pan seeks to where it ends; a two-finger tap plays or pauses.
        /// </summary>
        public void HandleMovieGesture( ref Message m, MainForm owner ) {
            GESTUREINFO info = GetInfo( m.LParam );
            // Intermediate pan messages are ignored, so a seek happens once, at the screen point
            // where the pan ends, converted to the player's client coordinates.
            if (info.dwID == GID_PAN && (info.dwFlags & GF_END) != 0) {
                owner.TouchSeek( owner.player.PointToClient( new Point( info.x, info.y ) ) );
            }
            else if (info.dwID == GID_TWOFINGERTAP) {
                owner.btnPlay_Click( null, null );
            }
        }

        /// <summary>
        /// A pan moves the window by the finger's movement, since touch is not forwarded as mouse.
        /// </summary>
        public void HandleBackPanelGesture( ref Message m, MainForm owner ) {
            GESTUREINFO info = GetInfo( m.LParam );
            if (info.dwID != GID_PAN) {
                return;
            }
            Point point = new Point( info.x, info.y );
            if ((info.dwFlags & GF_BEGIN) == 0) {
                // Example: last point (100,200) and new point (110,195) give MoveBy(10,-5).
                owner.MoveBy( (Size)point - (Size)this._lastPoint );
            }
            this._lastPoint = point;
        }

        /// <summary>
        /// Reads the gesture; when that fails, dwID stays 0: no gesture.
        /// </summary>
        private static GESTUREINFO GetInfo( IntPtr hGestureInfo ) {
            GESTUREINFO info = new GESTUREINFO();
            // The API uses cbSize to check the buffer, so it must be set before the call.
            info.cbSize = Marshal.SizeOf( info );
            GetGestureInfo( hGestureInfo, ref info );
            return info;
        }
    }
}
