/*
 * Gives callers one error sink; gData passes the SQL and objTable the table name as extra text.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace BaseModule
{
	internal static class gLogs
	{
        // Appends the error to ErrorLog.txt beside the program, and shows it when asked.
        internal static void WriteToLog(ref Exception exc, bool showMessage, string extraInfo)
        {
            // Each entry is timestamp and extra text, message, stack trace, then a blank line;
            // AppendAllText creates the file when missing.
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorLog.txt"),
                DateTime.Now.ToString() + "  " + extraInfo + Environment.NewLine + exc.Message + Environment.NewLine + exc.StackTrace + Environment.NewLine + Environment.NewLine);
            if (showMessage)
                MessageBox.Show(exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
	}
}
