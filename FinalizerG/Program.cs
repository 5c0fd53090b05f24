using System;

namespace FinalizerG
{
    static class Program
    {
        /// <summary>
        /// Form1 closes itself in its Load handler, so it runs as a dialog that simply returns.
        /// </summary>
        [STAThread]
        static void Main()
        {
            new Form1().ShowDialog();
        }
    }
}
