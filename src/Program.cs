/*
 * Starts the Windows Forms application and shows the main form until it closes.
 */
using System;
using System.Windows.Forms;

namespace prisaRa
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new frmPrincipal());
        }
    }
}
