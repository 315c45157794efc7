/*
 * Starts the viewer by enabling visual styles and running the main form on the STA thread.
 */
using System;
using System.Windows.Forms;


namespace CyterixViewer
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }

    }
}
