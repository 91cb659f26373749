/*
 * Starts the WinForms message loop with one Form1, passing it the raw command-line arguments to
 * parse.
 */
using System;
using System.Windows.Forms;

namespace PowerOfficeImport
{
    internal static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1(args));
        }
    }
}
