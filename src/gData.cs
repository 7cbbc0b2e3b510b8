/*
 * Reads the result of one SELECT on a given SQLite database into a DataTable named by the caller.
 */
using System;
using System.Data;
using BaseModule;
using Mono.Data.Sqlite;

namespace DataModule
{
	internal static class gData
	{
        // Returns null when the read fails; the error is logged, not shown.
        internal static DataTable ReadDataTable(string connString, string selectSql, string tableName = "")
        {
            try
            {
                DataTable dataTable = new DataTable(tableName);
                // Fill opens and closes the connection itself; a query that matches nothing still
                // returns a table with its columns and no rows.
                using (SqliteConnection conn = new SqliteConnection(connString))
                using (SqliteDataAdapter adapter = new SqliteDataAdapter(selectSql, conn))
                    adapter.Fill(dataTable);
                return dataTable;
            }
            catch (Exception ex)
            {
                gLogs.WriteToLog(ref ex, false, selectSql);
                return null;
            }
        }
	}
}
