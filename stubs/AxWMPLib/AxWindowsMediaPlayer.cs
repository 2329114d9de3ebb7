// Stand-in for the Windows Media Player ActiveX control (AxWMPLib) and the WMPLib types it hands
// out, which only Windows has. It decodes nothing: it keeps the playlist, play state and
// position, reads a media's duration with TagLibSharp and draws them as text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace WMPLib {
    /// <summary>
    /// Only the first four states of the real WMPPlayState, with the same values; the real
    /// enumeration goes on with buffering, media-ended and other states.
    /// </summary>
    public enum WMPPlayState { wmppsUndefined, wmppsStopped, wmppsPaused, wmppsPlaying }

    public class IWMPMedia {
        public string sourceURL;
        public double duration;
    }

    public class IWMPPlaylist : List<IWMPMedia> {
        public void appendItem( IWMPMedia media ) {
            this.Add( media );
        }
    }

    public class IWMPControls {
        internal AxWMPLib.AxWindowsMediaPlayer player;
        private double _position;

        public double currentPosition {
            get { return this._position; }
            set { this._position = value; this.player.Invalidate(); }
        }

        public void play() {
            this.Set( this.player.currentMedia ?? this.player.currentPlaylist.Find( item => true ), WMPPlayState.wmppsPlaying, this._position );
        }

        public void pause() {
            this.Set( this.player.currentMedia, WMPPlayState.wmppsPaused, this._position );
        }

        public void playItem( IWMPMedia media ) {
            this.Set( media, WMPPlayState.wmppsPlaying, 0 );
        }

        private void Set( IWMPMedia media, WMPPlayState state, double position ) {
            if (media != null) {
                this.player.currentMedia = media;
                this.player.playState = state;
                this.currentPosition = position;
            }
        }
    }
}

namespace AxWMPLib {
    public class AxWindowsMediaPlayer : Control {
        public WMPLib.IWMPPlaylist currentPlaylist = new WMPLib.IWMPPlaylist();
        public WMPLib.IWMPControls Ctlcontrols = new WMPLib.IWMPControls();
        public WMPLib.IWMPMedia currentMedia;
        /// <summary>
        /// A plain writable field here; on the real control playState is a read-only property
        /// reporting the player's state.
        /// </summary>
        public WMPLib.WMPPlayState playState;

        public AxWindowsMediaPlayer() {
            this.Ctlcontrols.player = this;
            this.BackColor = Color.Black;
        }

        public WMPLib.IWMPMedia newMedia( string url ) {
            WMPLib.IWMPMedia media = new WMPLib.IWMPMedia { sourceURL = url };
            try {
                using (TagLib.File file = TagLib.File.Create( url )) {
                    media.duration = file.Properties.Duration.TotalSeconds;
                }
            }
            catch (Exception) {
                // A file that can't be read has duration 0.
            }
            return media;
        }

        protected override void OnPaint( PaintEventArgs e ) {
            string state = this.playState.ToString().Substring( 5 );
            string text = this.currentMedia == null ? state : string.Format( "{0}\n{1}  {2:0.0} / {3:0.0} s",
                Path.GetFileName( this.currentMedia.sourceURL ), state, this.Ctlcontrols.currentPosition, this.currentMedia.duration );
            e.Graphics.DrawString( text, this.Font, Brushes.White, 10, 10 );
        }
    }
}
