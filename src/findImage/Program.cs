/*
 * Starts the program. It sets visual styles and GDI text rendering, which must come before any
 * window exists, then runs MainWindow's message loop.
 */
using System;
using System.Windows.Forms;

namespace findImage
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainWindow());
        }
    }
}
