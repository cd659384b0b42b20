using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace ClientMugshot.BL
{
    /// <summary>
    /// Reports a failure: always to the trace (with the exception when there is one), and to the
    /// user in a message box when asked.
    /// </summary>
    public class ErrorHandler
    {
        public void LogError(string message, Exception ex, bool showMessage)
        {
            Trace.TraceError(ex == null ? message : message + Environment.NewLine + ex);

            if (showMessage)
            {
                MessageBox.Show(message, "Client Mugshot", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
