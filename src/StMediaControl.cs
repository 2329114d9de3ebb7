/*
 * Subclasses the Windows Media Player ActiveX control so that mouse, touch and gesture messages on
 * the video reach the owning MainForm instead of the player. Double-click toggles full screen,
 * right-click opens the context menu, and gesture messages go to a private Gesture instance.
 * Left-button presses act differently for touch and mouse input and for full-screen state.
 * Messages marked handled never reach the player's own WndProc.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using AxWMPLib;

namespace StPlayer {
    class StMediaControl : AxWindowsMediaPlayer {
        private MainForm _owner;
        private Gesture _gesture = new Gesture();
        
        public StMediaControl( MainForm owner ) {
            this._owner = owner;
        }

        protected override void WndProc( ref Message m ) {
            // Decides at the end whether the base control also processes the message.
            bool handled = false;

            switch (m.Msg) {
                // Double click
                case (int)Api.WindowMessage.WM_LBUTTONDBLCLK:
                    handled = true;
                    this._owner.btnFullScreen_Click( null, null );
                    break;

                // Right click
                case (int)Api.WindowMessage.WM_RBUTTONDOWN:
                    handled = true;
                    this._owner.ShowContextMenu();
                    break;

                // Process Gestures
                case (int)Api.WindowMessage.WM_GESTURENOTIFY:
                    handled = true;
                    this._gesture.HandleGestureNotify( this.Handle, ref m );
                    break;
                // Not marked handled, so after the gesture is applied the message still passes to
                // the base control.
                case (int)Api.WindowMessage.WM_GESTURE:
                    this._gesture.HandleMovieGesture( ref m, this._owner );
                    break;

                // Left click
                case (int)Api.WindowMessage.WM_LBUTTONDOWN:
                    // A touch tap seeks to the tapped point in full screen and otherwise calls the
                    // play button handler.
                    if (Api.IsTouchInput()) {
                        if (this._owner.fullScreen) {
                            System.Drawing.Point point = new System.Drawing.Point();
                            // The low word of LParam holds X and the high word holds Y; for
                            // 0x00C80064 this gives X=100, Y=200.
                            point.X = ( Convert.ToInt32( m.LParam.ToInt64() ) ) & 0x0000ffff;
                            point.Y = (Convert.ToInt32( m.LParam.ToInt64() ) >> 16) & 0x0000ffff;
                            this._owner.TouchSeek( point );
                        }
                        else {
                            this._owner.btnPlay_Click( null, null );
                        }
                    }
                    else {
                        if (this._owner.fullScreen) {
                            if (!this._owner.commandForm.Visible) {
                                // Show controls using mouse enter event of panel2
                                _owner.Panel2_MouseEnter( null, null );
                            }
                            else {
                                // Get cursor position
                                System.Drawing.Point point = new System.Drawing.Point();
                                point.X = ((int)m.LParam) & 0x0000ffff;
                                point.Y = (((int)m.LParam) >> 16) & 0x0000ffff;
                                this._owner.HideControlForm( point );
                            }
                        }
                        else {
                            // Move the focus away from the seek bar.
                            this._owner.tbMovieLength.Focus();
                        }
                    }
                    // Every left-press path is handled, so the player never receives the raw
                    // press.
                    handled = true;
                    break;
                // Button-up is left unhandled and goes to the base control.
                case (int)Api.WindowMessage.WM_LBUTTONUP:
                    break;
                default:
                    break;
            }

            if (!handled) {
                base.WndProc( ref m );
            }
       }
    }
}
