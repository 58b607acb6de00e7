using System;
using System.Windows.Forms;
using MineRia;

namespace MediaFolderWatcher
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before the first window is created, so it comes before FormMain is
            // constructed.
            Application.SetCompatibleTextRenderingDefault(false);
            MineRia.SingleApplication.Run(new FormMain());
        }
    }
}
