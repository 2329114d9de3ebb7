/*
 * Runs the player's main window. A borderless child form holds Play/Pause, Full screen and a seek
 * track bar, while the video sits in a separate borderless window owned by this one and placed
 * over its client area in screen coordinates. LayoutForms places both from the fullScreen flag and
 * the bar's visibility. It runs once on show, then is posted through BeginInvoke after every move,
 * resize, or show or hide of the bar. Buttons, context menu and keys share the same click
 * handlers, and seeking turns a fraction from 0 to 1 into seconds of the current media.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace StPlayer {
    class MainForm : Form {
        public readonly int Indent = 4;
        public readonly int ControlBoxHeight = 30;
        /// <summary>
        /// Shared mode flag: flipped by btnFullScreen_Click and read by LayoutForms, MoveBy and the
        /// Escape key.
        /// </summary>
        public bool fullScreen = false;
        public Form commandForm = new Form();
        public TrackBar tbMovieLength = new TrackBar();
        internal StMediaControl player;
        internal VideoForm BaseForm;
        internal ContextMenuStrip contextMenu = new ContextMenuStrip();
        private Panel panel2 = new Panel();
        private Button btnPlay = new Button();
        private Button btnFullScreen = new Button();
        private Rectangle _windowBounds;
        private Point _dragStart;

        public MainForm() {
            this.ClientSize = new Size( 640, 420 );

            this.btnPlay.Text = "Play/Pause";
            this.btnPlay.Dock = DockStyle.Left;
            this.btnPlay.Click += this.btnPlay_Click;
            this.btnFullScreen.Text = "Full screen";
            this.btnFullScreen.Dock = DockStyle.Left;
            this.btnFullScreen.Click += this.btnFullScreen_Click;
            this.tbMovieLength.Maximum = 1000;
            this.tbMovieLength.Dock = DockStyle.Fill;
            this.tbMovieLength.ValueChanged += this.tbMovieLength_ValueChanged;
            this.commandForm.FormBorderStyle = FormBorderStyle.None;
            // A form must stop being top-level before it can be added to another control's
            // Controls, which otherwise throws.
            this.commandForm.TopLevel = false;
            // Docking lays controls out from the end of the collection, so Play sits leftmost,
            // then Full screen, and the track bar fills what is left.
            this.commandForm.Controls.AddRange( new Control[] { this.tbMovieLength, this.btnFullScreen, this.btnPlay } );
            this.Controls.Add( this.commandForm );
            this.commandForm.Show();

            // panel2 is the thin strip along the bottom edge that the video never covers; pointing
            // at it brings the command bar back after full screen hid it.
            this.panel2.MouseEnter += this.Panel2_MouseEnter;
            this.Controls.Add( this.panel2 );

            this.contextMenu.Items.Add( "Play/Pause", null, this.btnPlay_Click );
            this.contextMenu.Items.Add( "Full screen", null, this.btnFullScreen_Click );

            // The player is hidden until a media is started.
            this.player = new StMediaControl( this ) { Dock = DockStyle.Fill, Visible = false };
            VideoBackPanel backPanel = new VideoBackPanel { owner = this, Dock = DockStyle.Fill };
            backPanel.Controls.Add( this.player );
            this.BaseForm = new VideoForm( this ) { FormBorderStyle = FormBorderStyle.None };
            this.BaseForm.Controls.Add( backPanel );
        }

        protected override void OnShown( EventArgs e ) {
            base.OnShown( e );
            this.BaseForm.Show( this );
            this.LayoutForms();
            // Under Mono the new place is known only once the move is processed.
            EventHandler layout = ( sender, args ) => this.BeginInvoke( new MethodInvoker( this.LayoutForms ) );
            this.Move += layout;
            this.Resize += layout;
            // Hiding or showing the bar lays the video out again, so in full screen it grows into
            // the bottom area when the bar goes away.
            this.commandForm.VisibleChanged += layout;
        }

        /// <summary>
        /// Lays the video window below the command bar; in full screen over all but the bottom,
        /// where the command bar is shown, so that the video keeps its place.
        /// </summary>
        private void LayoutForms() {
            Size size = this.ClientSize;
            // Windowed with a 640x420 client: bar = 2 * 4 + 30 = 38, the command bar gets (4, 4,
            // 632, 30) and the video (4, 38, 632, 378). In full screen on 1920x1080 with the bar
            // shown, the bar sits at y = 1080 - 38 + 4 = 1046 and the video at (0, 0, 1920, 1042),
            // so it ends above the bar; with the bar hidden the video is 1076 tall.
            int bar = 2 * this.Indent + this.ControlBoxHeight;
            int top = this.fullScreen ? 0 : bar;
            int margin = this.fullScreen ? 0 : this.Indent;
            int bottom = this.fullScreen && this.commandForm.Visible ? bar : this.Indent;
            this.commandForm.Bounds = new Rectangle( this.Indent, this.fullScreen ? size.Height - bar + this.Indent : this.Indent,
                size.Width - 2 * this.Indent, this.ControlBoxHeight );
            this.panel2.Bounds = new Rectangle( 0, size.Height - this.Indent, size.Width, this.Indent );
            this.BaseForm.Bounds = this.RectangleToScreen( new Rectangle( margin, top, size.Width - 2 * margin, size.Height - top - bottom ) );
        }

        public void btnPlay_Click( object sender, EventArgs e ) {
            if (this.player.playState == WMPLib.WMPPlayState.wmppsPlaying) {
                this.player.Ctlcontrols.pause();
            }
            else {
                this.player.Ctlcontrols.play();
            }
        }

        public void btnFullScreen_Click( object sender, EventArgs e ) {
            this.fullScreen = !this.fullScreen;
            if (this.fullScreen) {
                // Bounds are saved before the border is removed, so leaving full screen restores
                // the framed size and place.
                this._windowBounds = this.Bounds;
                this.FormBorderStyle = FormBorderStyle.None;
                this.Bounds = Screen.FromControl( this ).Bounds;
                this.commandForm.Hide();
            }
            else {
                this.FormBorderStyle = FormBorderStyle.Sizable;
                this.Bounds = this._windowBounds;
                this.commandForm.Show();
            }
        }

        public void Panel2_MouseEnter( object sender, EventArgs e ) {
            this.commandForm.Show();
        }

        /// <summary>
        /// Hides the command bar unless the point, in the video's client coordinates, is on it.
        /// </summary>
        public void HideControlForm( Point point ) {
            // The point goes from video client coordinates to screen coordinates to this form's
            // client coordinates, which commandForm.Bounds uses because the bar is a child
            // control.
            if (!this.commandForm.Bounds.Contains( this.PointToClient( this.BaseForm.PointToScreen( point ) ) )) {
                this.commandForm.Hide();
            }
        }

        public void TouchSeek( Point point ) {
            this.Seek( (double)point.X / this.player.Width );
        }

        private void tbMovieLength_ValueChanged( object sender, EventArgs e ) {
            // With Maximum 1000, a value of 750 seeks to 0.75 of the duration, 1.5 s of a 2 s
            // file; setting Value from code also raises ValueChanged and so seeks.
            this.Seek( (double)this.tbMovieLength.Value / this.tbMovieLength.Maximum );
        }

        private void Seek( double share ) {
            if (this.player.currentMedia != null) {
                this.player.Ctlcontrols.currentPosition = share * this.player.currentMedia.duration;
            }
        }

        public void ShowContextMenu() {
            this.contextMenu.Show( Cursor.Position );
        }

        public bool ProcessCmdKeyWrapper( ref Message msg, Keys keyData ) {
            return this.ProcessCmdKey( ref msg, keyData );
        }

        protected override bool ProcessCmdKey( ref Message msg, Keys keyData ) {
            switch (keyData) {
                case Keys.Space:
                    this.btnPlay_Click( null, null );
                    return true;
                case Keys.Enter:
                    this.btnFullScreen_Click( null, null );
                    return true;
                case Keys.Escape:
                    if (this.fullScreen) {
                        this.btnFullScreen_Click( null, null );
                    }
                    // Escape is consumed even outside full screen.
                    return true;
            }
            return base.ProcessCmdKey( ref msg, keyData );
        }

        public void GetAllFilesOfFolder( string path ) {
            // A directory gives its top-level files, unfiltered; any other path, such as a single
            // file, is queued alone.
            string[] files = Directory.Exists( path ) ? Directory.GetFiles( path ) : new string[] { path };
            Array.Sort( files );
            this.AddSelectedFiles( files, true );
        }

        public void AddSelectedFiles( string[] files, bool play ) {
            WMPLib.IWMPMedia[] media = Array.ConvertAll( files, this.player.newMedia );
            foreach (WMPLib.IWMPMedia item in media) {
                this.player.currentPlaylist.appendItem( item );
            }
            // Only the first media of this batch is played, and the player, hidden since
            // construction, is shown; an empty batch changes nothing.
            if (play && media.Length > 0) {
                this.player.Show();
                this.player.Ctlcontrols.playItem( media[ 0 ] );
            }
        }

        internal void MoveBy( Size offset ) {
            if (!this.fullScreen) {
                this.Location += offset;
            }
        }

        protected override void OnMouseDown( MouseEventArgs e ) {
            this._dragStart = e.Location;
            base.OnMouseDown( e );
        }

        protected override void OnMouseMove( MouseEventArgs e ) {
            if (e.Button == MouseButtons.Left) {
                // The offset is the current position minus the press position. Pressing at (10,
                // 10) and moving to (30, 15) shifts the window by (20, 5), which carries the press
                // point back under the cursor, so offsets do not pile up.
                this.MoveBy( (Size)e.Location - (Size)this._dragStart );
            }
            base.OnMouseMove( e );
        }
    }
}
