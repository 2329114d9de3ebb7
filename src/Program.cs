using System;
using System.Windows.Forms;

namespace StPlayer {
    static class Program {
        [STAThread]
        static void Main( string[] args ) {
            MainForm form = new MainForm();
            // Paths on the command line are taken as a drop on the video window is.
            if (args.Length == 1) {
                form.GetAllFilesOfFolder( args[ 0 ] );
            }
            else if (args.Length > 1) {
                form.AddSelectedFiles( args, true );
            }
            Application.Run( form );
        }
    }
}
