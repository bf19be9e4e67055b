using System;
using System.Windows.Forms;

namespace MongodbManagementStudio
{
    static class Program
    {
        /// <summary>
        /// Starts the program with its one window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
