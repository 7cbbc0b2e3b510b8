using System;
using System.IO;
using System.Windows.Forms;
using DataModule;

namespace BaseCode6
{
	internal static class Program
	{
        // The current database is the file named first on the command line, else Contacts.db beside the program.
        [STAThread]
        internal static void Main(string[] args)
        {
            string dbFile = args.Length > 0 ? args[0] : Path.Combine(Application.StartupPath, "Contacts.db");
            mData._connString = "Data Source=" + dbFile + ";Version=3;";
            gConvertV5.ImportVersion5Data();
        }
	}
}
