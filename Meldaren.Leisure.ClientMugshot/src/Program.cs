using System;
using System.Windows.Forms;

namespace ClientMugshot
{
    static class Program
    {
        /// <summary>
        /// The form starts hidden in the tray and watches the clipboard for a member number.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmClientMugshot());
        }
    }
}
