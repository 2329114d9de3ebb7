using System;
using System.Drawing;
using System.Windows.Forms;

namespace StPlayer {
    class VideoBackPanel : Panel {
        internal MainForm owner;
        private Gesture _gesture = new Gesture();

        public VideoBackPanel() {
        }

        /// <summary>
        /// Handle mouse down event and detects mouse left click, and double click event and right click.
        /// When left click, make the form move.
        /// When double click, it will change visibility of form title to enter full-screen mode.
        /// When right click, it popups context menu.
        /// These mouses event also give the child form which overlays.
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc( ref Message m ) {

            // Make parent form receive the mouse event
            if (this.owner != null && !Api.IsTouchInput()) {
                // Only mouse input is forwarded, since touch-generated mouse messages are excluded
                // by the check above.
                if ((m.Msg == (int)Api.WindowMessage.WM_LBUTTONDOWN) ||
                    (m.Msg == (int)Api.WindowMessage.WM_MOUSEMOVE) ||
                    (m.Msg == (int)Api.WindowMessage.WM_LBUTTONUP)) {

                    Point point = Api.MakeLParmToPoint( m.LParam );
                    int margin = this.owner.Indent;
                    int titleHeight = this.owner.ControlBoxHeight;

                    // Convert from panel coordinates to parent form coordinates
                    int x = point.X + margin;
                    // Panel coordinates are shifted into the owner's client space, with the panel
                    // assumed to sit one margin from the left and two margins plus the title
                    // height from the top. With Indent 4 and ControlBoxHeight 30, the point (10,
                    // 10) becomes (14, 48).
                    int y = point.Y + 2 * margin + titleHeight;
                    point = new Point( x, y );

                    // The message goes to BaseForm's owner window, which therefore must exist
                    // whenever owner is set.
                    Api.SendMessage( owner.BaseForm.Owner.Handle, m.Msg,
                        (uint)m.WParam, Api.MakeLParam( point ) );
                }
            }

            // Handled messages skip base.WndProc, so default panel handling never sees them.
            bool handled = false;
            // Mouse events
            switch (m.Msg) {
                // Double click
                case (int)Api.WindowMessage.WM_LBUTTONDBLCLK:
                    handled = true;
                    // Unlike the forwarding block, this dereferences owner without a null check.
                    this.owner.btnFullScreen_Click( null, null );
                    break;

                    // Process Gestures
                case (int)Api.WindowMessage.WM_GESTURENOTIFY:
                    handled = true;
                    // Handling WM_GESTURENOTIFY here lets the gesture helper configure gestures
                    // for this window before the WM_GESTURE messages arrive.
                    this._gesture.HandleGestureNotify( this.Handle, ref m );
                    break;
                case (int)Api.WindowMessage.WM_GESTURE:
                    // WM_GESTURE is left unhandled, so it also reaches base.WndProc.
                    this._gesture.HandleBackPanelGesture( ref m, this.owner );
                    break;

                    // Left click
                case (int)Api.WindowMessage.WM_LBUTTONDOWN:
                    if (Api.IsTouchInput()) {
                        this.owner.btnPlay_Click( null, null );
                    }
                    else {
                        if (this.owner.fullScreen) {
                            if (!this.owner.commandForm.Visible) {
                                // Show controls using mouse enter event of panel2
                                owner.Panel2_MouseEnter( null, null );
                            }
                            else {
                                // Get cursor position
                                System.Drawing.Point point = new System.Drawing.Point();
                                // The low word of LParam is the client X and the high word is Y,
                                // each masked to 16 bits, so negative coordinates appear as large
                                // positive values.
                                point.X = ((int)m.LParam) & 0x0000ffff;
                                point.Y = (((int)m.LParam) >> 16) & 0x0000ffff;
                                this.owner.HideControlForm( point );
                            }
                        }
                        else {
                            // Move the focus away from the seek bar.
                            this.owner.tbMovieLength.Focus();
                        }
                    }
                    handled = true;
                    break;
                // Button-up falls through to base processing, even though button-down was marked
                // handled.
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
