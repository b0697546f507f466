using System;
using System.Windows.Forms;

namespace SampleExplorer
{
    static class Program
    {
        /// <summary>
        /// The program starts here; SampleLoader reads the command line.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainRibbonForm());
        }
    }
}
