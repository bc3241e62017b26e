using System;
using System.Windows.Forms;

namespace ss_viewer_sharp
{
    static class Program
    {
        /// <summary>
        /// The splash runs first and closes itself, then the main window runs until it is closed.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            sidescan_misc.DoSplash();
            Application.Run(new main_window());
        }
    }
}
