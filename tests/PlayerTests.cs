/*
 * Drives MainForm end to end in one process, and each test gets a new instance, shown and pumped
 * until Shown has put up the video window. Messages and key presses go to the protected WndProc
 * and ProcessCmdKey through reflection, followed by a pump, so work posted with BeginInvoke is
 * done before the asserts. Media are silent WAV files in a random temporary folder that Dispose
 * deletes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using WMPLib;
using Xunit;

namespace StPlayer {
    // Builds the player as Program does and hands window messages to the controls it joins.
    public class PlayerTests : IDisposable {
        private readonly MainForm _form = new MainForm();
        private readonly VideoBackPanel _backPanel;
        private readonly StMediaControl _player;
        private readonly string _folder = Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() ) ).FullName;

        public PlayerTests() {
            this._form.Show();
            Application.DoEvents();
            // The casts rely on MainForm's constructor putting the back panel first in the video
            // window and the player first in the panel.
            this._backPanel = (VideoBackPanel)this._form.BaseForm.Controls[ 0 ];
            this._player = (StMediaControl)this._backPanel.Controls[ 0 ];
        }

        public void Dispose() {
            // Environment variables are process-wide, so the touch switch is cleared before later
            // tests run.
            Environment.SetEnvironmentVariable( "TOUCH_SCREEN", null );
            this._form.Close();
            Application.DoEvents();
            Directory.Delete( this._folder, true );
        }

        [Fact]
        public void DoubleClickTogglesFullScreen() {
            Send( this._player, Api.WindowMessage.WM_LBUTTONDBLCLK );
            Assert.True( this._form.fullScreen );
            Assert.False( this._form.commandForm.Visible );

            Send( this._backPanel, Api.WindowMessage.WM_LBUTTONDBLCLK );
            Assert.False( this._form.fullScreen );
            Assert.True( this._form.commandForm.Visible );
        }

        [Fact]
        public void ClickInFullScreenShowsAndHidesTheCommandBar() {
            // Full screen hides the bar. The first press, at (10, 10), shows it with the video
            // ending above it. The second, at (200, 200) and away from the bar at the bottom,
            // hides it again.
            this._form.btnFullScreen_Click( null, null );
            foreach (Control video in new Control[] { this._player, this._backPanel }) {
                Send( video, Api.WindowMessage.WM_LBUTTONDOWN );
                Assert.True( this._form.commandForm.Visible );
                Assert.True( this._form.BaseForm.Bottom <= this._form.RectangleToScreen( this._form.commandForm.Bounds ).Top );

                Send( video, Api.WindowMessage.WM_LBUTTONDOWN, 200, 200 );
                Assert.False( this._form.commandForm.Visible );
            }
        }

        [Fact]
        public void KeysInTheVideoWindowReachMainForm() {
            this._form.AddSelectedFiles( new string[] { this.Wav( "a.wav", 1 ) }, true );
            // Keys go to the video window, must come back handled and act as MainForm's shortcuts:
            // Space pauses the playing file, then plays it again.
            Assert.True( this.PressKey( Keys.Space ) );
            Assert.Equal( WMPPlayState.wmppsPaused, this._player.playState );
            this.PressKey( Keys.Space );
            Assert.Equal( WMPPlayState.wmppsPlaying, this._player.playState );

            this._form.btnFullScreen_Click( null, null );
            this.PressKey( Keys.Escape );
            Assert.False( this._form.fullScreen );
            Assert.False( this.PressKey( Keys.A ) );

            Send( this._player, Api.WindowMessage.WM_LBUTTONDOWN );
            Assert.True( this._form.tbMovieLength.Focused );
        }

        [Fact]
        public void FilesAreQueuedAndPlayed() {
            string b = this.Wav( "b.wav", 1 );
            string a = this.Wav( "a.wav", 1 );
            this._form.AddSelectedFiles( new string[] { b }, false );
            Assert.Null( this._player.currentMedia );
            Assert.False( this._player.Visible );

            this._form.GetAllFilesOfFolder( this._folder );
            // b was queued alone without playing, then the folder, sorted to a before b, was
            // appended and a was played, so the list is b, a, b.
            Assert.Equal( new string[] { b, a, b }, this._player.currentPlaylist.ConvertAll( item => item.sourceURL ) );
            Assert.Equal( a, this._player.currentMedia.sourceURL );
            Assert.Equal( WMPPlayState.wmppsPlaying, this._player.playState );
            Assert.True( this._player.Visible );

            // A single file path is queued alone and played, giving a fourth entry.
            this._form.GetAllFilesOfFolder( b );
            Assert.Equal( 4, this._player.currentPlaylist.Count );
            Assert.Equal( b, this._player.currentMedia.sourceURL );
        }

        [Fact]
        public void TouchTapSeeksInFullScreenAndPlaysWindowed() {
            Environment.SetEnvironmentVariable( "TOUCH_SCREEN", "1" );
            this._form.btnFullScreen_Click( null, null );
            // Presses in this test count as touch; with no media a tap in full screen leaves the
            // state undefined.
            Send( this._player, Api.WindowMessage.WM_LBUTTONDOWN, 100 );
            Assert.Equal( WMPPlayState.wmppsUndefined, this._player.playState );

            this._form.AddSelectedFiles( new string[] { this.Wav( "a.wav", 2 ) }, true );
            Send( this._player, Api.WindowMessage.WM_LBUTTONDOWN, 100 );
            // A tap at X = 100 on a 2 s file seeks to 100 / Width of 2 s, compared to six decimal
            // places.
            Assert.Equal( 200.0 / this._player.Width, this._player.Ctlcontrols.currentPosition, 6 );

            // 750 of 1000 is 0.75 of 2 s, so 1.5 s.
            this._form.tbMovieLength.Value = this._form.tbMovieLength.Maximum * 3 / 4;
            Assert.Equal( 1.5, this._player.Ctlcontrols.currentPosition, 6 );

            this._form.btnFullScreen_Click( null, null );
            // Back in a window, a press pauses the file instead of seeking, leaving the position
            // at 1.5 s.
            Send( this._player, Api.WindowMessage.WM_LBUTTONDOWN );
            Assert.Equal( WMPPlayState.wmppsPaused, this._player.playState );
            Assert.Equal( 1.5, this._player.Ctlcontrols.currentPosition, 6 );
        }

        [Fact]
        public void RightClickOpensTheContextMenu() {
            this._form.AddSelectedFiles( new string[] { this.Wav( "a.wav", 1 ) }, true );
            Send( this._player, Api.WindowMessage.WM_RBUTTONDOWN );
            Assert.True( this._form.contextMenu.Visible );

            // The items run the same handlers as the buttons: the first pauses the playing file,
            // the second enters full screen.
            this._form.contextMenu.Items[ 0 ].PerformClick();
            Assert.Equal( WMPPlayState.wmppsPaused, this._player.playState );
            this._form.contextMenu.Items[ 1 ].PerformClick();
            Assert.True( this._form.fullScreen );
        }

        [Fact]
        public void DraggingTheBackPanelMovesTheWindow() {
            Point start = this._form.Location;
            // wParam 1 is the key-state flag for a held left button; moving from (10, 10) to (30,
            // 15) should shift the form by (20, 5).
            Send( this._backPanel, Api.WindowMessage.WM_LBUTTONDOWN, 10, 10, 1 );
            Send( this._backPanel, Api.WindowMessage.WM_MOUSEMOVE, 30, 15, 1 );
            // The forwarded messages reach MainForm through X.
            for (int i = 0; i < 100 && this._form.Location == start; i++) {
                Thread.Sleep( 20 );
                Application.DoEvents();
            }
            Assert.Equal( new Point( start.X + 20, start.Y + 5 ), this._form.Location );
        }

        [Fact]
        public void ClosingTheVideoWindowClosesMainForm() {
            this._form.BaseForm.Close();
            Assert.True( this._form.IsDisposed );
        }

        private static object Call( Control control, string method, params object[] args ) {
            // Invoking a virtual method through reflection runs the override of the control's own
            // type; the pump afterwards lets posted work finish.
            object result = typeof( Control ).GetMethod( method, BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( control, args );
            Application.DoEvents();
            return result;
        }

        private static void Send( Control control, Api.WindowMessage msg, int x = 10, int y = 10, int wParam = 0 ) {
            // lParam holds y in the high and x in the low 16 bits, 0x000A000A for the default (10,
            // 10); reading Handle creates the window if it does not exist yet.
            Call( control, "WndProc", Message.Create( control.Handle, (int)msg, (IntPtr)wParam, (IntPtr)((y << 16) | x) ) );
        }

        private bool PressKey( Keys key ) {
            return (bool)Call( this._form.BaseForm, "ProcessCmdKey", Message.Create( IntPtr.Zero, 0x0100, (IntPtr)key, IntPtr.Zero ), key );
        }

        /// <summary>
        /// Writes a silent WAV file: 8 kHz, 8-bit, mono.
        /// </summary>
        private string Wav( string name, int seconds ) {
            string path = Path.Combine( this._folder, name );
            // At one byte per sample and 8000 samples a second, 2 s gives 16000 data bytes. The
            // RIFF size 36 + 16000 counts the 44-byte header, eleven four-byte ints, minus its
            // first 8 bytes, plus the data.
            int size = 8000 * seconds;
            // "RIFF" size "WAVE" "fmt " 16 PCM/1 channel 8000 Hz 8000 B/s 1 B/block/8 bits "data" size
            int[] header = { 0x46464952, 36 + size, 0x45564157, 0x20746d66, 16, 0x00010001, 8000, 8000, 0x00080001, 0x61746164, size };
            using (BinaryWriter writer = new BinaryWriter( File.Create( path ) )) {
                Array.ForEach( header, writer.Write );
                writer.Write( new byte[ size ] );
            }
            return path;
        }
    }
}
