/*
 * Holds the current database's connection string and the helpers that the table objects build on:
 * a file picker that yields a connection string, a builder that turns pipe-separated field lists
 * into a DataTable and, when asked, a SQLite table, and a unique key source.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Mono.Data.Sqlite;

namespace DataModule
{
	internal static class mData
	{
        // The fields every table starts with; their types are VARCHAR, except EditDate (NUMERIC).
        internal const string SystemFields = "KeyID|IsActive|IsDeleted|IsEdited|Editor|EditDate";

        // The current database, set by the start.
        internal static string _connString = "";

        internal static string CreateOrOpenDatabaseByUser(ref string connString, bool allowNew, bool mustExist)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = "Open Database";
                dlg.Filter = "Database files (*.db)|*.db|All files (*.*)|*.*";
                // The picker insists on an existing file only when one must exist and no new file
                // is allowed.
                dlg.CheckFileExists = mustExist && !allowNew;
                // On cancel "" is returned and the caller's connString is left as it was.
                if (dlg.ShowDialog() != DialogResult.OK)
                    return "";
                connString = "Data Source=" + dlg.FileName + ";Version=3;";
            }

            return connString;
        }

        // Names and types are split on '|' and paired by position; with createInDatabase the table is
        // also created in the current database when it is missing.
        internal static DataTable CreateEmptyTable(ref string fieldNames, ref string fieldTypes, string tableName, bool createInDatabase)
        {
            string[] names = fieldNames.Split('|');
            string[] types = fieldTypes.Split('|');
            DataTable newTable = new DataTable(tableName);
            string columns = "";
            // Types are read at each name's index, so fieldTypes needs at least as many parts;
            // "A|B" with "VARCHAR|NUMERIC" gives string A, double B and the DDL text "A VARCHAR, B
            // NUMERIC".
            for (int i = 0; i <= names.GetUpperBound(0); i++)
            {
                Type colType = typeof(string);
                if (types[i] == "NUMERIC")
                    colType = typeof(double);
                else if (types[i] == "DATETIME")
                    colType = typeof(DateTime);
                newTable.Columns.Add(names[i], colType);
                columns += (i > 0 ? ", " : "") + names[i] + " " + types[i];
            }

            if (createInDatabase)
            {
                using (SqliteConnection conn = new SqliteConnection(_connString))
                using (SqliteCommand cmd = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + tableName + " (" + columns + ")", conn))
                {
                    // IF NOT EXISTS leaves an existing table's columns as they are, even when they
                    // differ from the fields given here.
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
            }

            return newTable;
        }

        internal static string CreateUniqueID()
        {
            return Guid.NewGuid().ToString();
        }
	}
}
