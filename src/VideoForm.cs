using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace StPlayer {
    class VideoForm : Form {
        private MainForm _parentForm = null;
        private IntPtr _videoFormHandle = IntPtr.Zero;

        /// <summary>
        /// The owner is assumed non-null, because key handling and dropped-file handling call it
        /// without a check.
        /// </summary>
        public VideoForm( MainForm owner ) {
            this._parentForm = owner;

            this.Shown += this.VideoForm_Shown;
            this.Closing += this.VideoForm_Closing;
        }

        /// <summary>
        /// Called when the form is closed. By closing parent form, all the forms are destroyed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VideoForm_Closing( object sender, CancelEventArgs e ) {
            // Closing the owner closes this form too, and the IsDisposed check stops a second
            // close once the owner has already been torn down.
            if (this._parentForm != null && !this._parentForm.IsDisposed) {
                this._parentForm.Close();
            }
        }

        private void VideoForm_Shown( object sender, EventArgs e ) {
            // The handle is stored here rather than in the constructor, because by Shown the
            // window exists and the handle is final.
            this._videoFormHandle = this.Handle;
            this.DragAcceptFiles();
        }

        protected override bool ProcessCmdKey( ref Message msg, Keys keyData ) {
            // Let the parent form handle the keys of VideoForm.
            return this._parentForm.ProcessCmdKeyWrapper( ref msg, keyData );
        }

        protected override void WndProc( ref Message m ) {
            switch (m.Msg) {
                // Drag and drop
                case (int)Api.WindowMessage.WM_DROPFILES:
                    IntPtr hDrop = m.WParam;
                    // Get the number of files dropped to the form
                    int count = Api.DragQueryFile( hDrop, -1, null, 0 );

                    // One file is dropped do the form
                    if ( count == 1 ) {
                        // A single dropped path goes to the folder scan, which expects it may be a
                        // directory and add its contents.
                        string aFile = "";

                        StringBuilder builder = new StringBuilder( 260 );
                        // The buffer holds 260 characters, so a longer path comes back truncated.
                        Api.DragQueryFile( hDrop, 0, builder, 260 );
                        aFile = builder.ToString();
                        // DragFinish must come after the last DragQueryFile, because it frees the
                        // drop data; with a count of zero it is never called.
                        Api.DragFinish( hDrop );

                        // Add all files in the specified directory
                        this._parentForm.GetAllFilesOfFolder( aFile );
                    }
                    else if ( count > 1 ) {
                        StringBuilder builder = new StringBuilder( 260 );
                        // Add selected files
                        string[] droppedFiles = new string[ count ];
                        for (int i = 0; i < count; i++) {
                            // The builder is reused for each index, which works because
                            // DragQueryFile overwrites the buffer and ToString copies the current
                            // contents.
                            Api.DragQueryFile( hDrop, i, builder, 260 );
                            droppedFiles[ i ] = builder.ToString();
                        }
                        Api.DragFinish( hDrop );
                        this._parentForm.AddSelectedFiles( droppedFiles, true );
                    }
                    break;

                    // Double click
                case (int)Api.WindowMessage.WM_LBUTTONDBLCLK:
                    this._parentForm.btnFullScreen_Click( null, null );
                    break;

                    // Right click to show a popup menu
                case (int)Api.WindowMessage.WM_RBUTTONDOWN:
                    this._parentForm.ShowContextMenu();
                    break;
            }

            // The base handler still runs for every message, including the ones handled above, so
            // default processing is never suppressed here.
            base.WndProc( ref m );
        }

        private void DragAcceptFiles() {
            // Because DragAcceptFiles is not included in .NET Framework, it should be added manually
            Api.DragAcceptFiles( this._videoFormHandle, true );
        }
    }
}
