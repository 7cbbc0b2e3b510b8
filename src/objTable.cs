/*
 * Wraps one table for reading a row, building new rows and writing them. The constructor puts the
 * six system fields in front of the subclass's fields and creates the table when missing; the kept
 * DataTable gives new rows their columns. Rows read back come from separate tables, and every read
 * or save opens its own connection, so the object holds none open.
 */
using System;
using System.Data;
using BaseModule;
using Mono.Data.Sqlite;

namespace DataModule
{
	// The base of the table objects: one table of the current database, its fields and an empty
	// DataTable of the same shape.
	internal class objTable
	{
        internal string _tblName;
        internal string _fldNames;
        internal string _fldTypes;
        internal DataTable _dataTable;

        internal objTable(string tableName, string fieldNames, string fieldTypes)
        {
            _tblName = tableName;
            _fldNames = mData.SystemFields + "|" + fieldNames;
            // Six types for the six system names, EditDate the NUMERIC one; objSysSettings ends up
            // with ten fields.
            _fldTypes = "VARCHAR|VARCHAR|VARCHAR|VARCHAR|VARCHAR|NUMERIC|" + fieldTypes;
            _dataTable = mData.CreateEmptyTable(ref _fldNames, ref _fldTypes, tableName, true);
        }

        internal DataRow ReadDataRowByFilter(string filter, bool showErrors)
        {
            // The filter goes verbatim after WHERE; only the first match is returned, from a new
            // table, and no match or a failed read gives null.
            DataTable found = gData.ReadDataTable(mData._connString, "SELECT * FROM " + _tblName + " WHERE " + filter, _tblName);
            if (found is not null && found.Rows.Count > 0)
                return found.Rows[0];
            return null;
        }

        internal DataRow CreateNewRecord(bool setDefaults, bool addToTable)
        {
            DataRow nRow = _dataTable.NewRow();
            if (setDefaults)
            {
                // DATETIME columns stay DBNull; Editor, like every string, becomes "".
                foreach (DataColumn col in _dataTable.Columns)
                {
                    if (col.DataType == typeof(string))
                        nRow[col] = "";
                    else if (col.DataType == typeof(double))
                        nRow[col] = 0;
                }

                nRow["KeyID"] = mData.CreateUniqueID();
                nRow["IsActive"] = "Yes";
                nRow["IsDeleted"] = "No";
                nRow["IsEdited"] = "No";
                // EditDate stores the time as an OLE Automation date, a double, fitting its double
                // column.
                nRow["EditDate"] = DateTime.Now.ToOADate();
            }

            // This only adds to the in-memory table; nothing reaches the database until
            // SaveDataRow.
            if (addToTable)
                _dataTable.Rows.Add(nRow);
            return nRow;
        }

        // Writes the row by the object's fields, every value a parameter: a new row is inserted, any
        // other updated by KeyID. Returns the rows written, or 0 when the write fails (logged).
        internal int SaveDataRow(ref DataRow row, bool isNewRecord, bool showErrors, bool stampEdit)
        {
            try
            {
                string[] fields = _fldNames.Split('|');
                // The numbered field is the table name plus "_ID", such as Contact_Notes_ID, so
                // the row must carry it.
                string idField = _tblName + "_ID";
                using (SqliteConnection conn = new SqliteConnection(mData._connString))
                using (SqliteCommand cmd = conn.CreateCommand())
                {
                    conn.Open();
                    // A new row with a blank ID gets the next number.
                    if (isNewRecord && row[idField].ToString().Trim().Length == 0)
                    {
                        // Stored IDs "7" and "20" compare as integers, giving 21 where text order
                        // would pick "7"; an empty table gives 1.
                        cmd.CommandText = "SELECT IFNULL(MAX(CAST(" + idField + " AS INTEGER)), 0) + 1 FROM " + _tblName;
                        row[idField] = cmd.ExecuteScalar().ToString();
                    }

                    if (stampEdit)
                        row["EditDate"] = DateTime.Now.ToOADate();
                    string sets = "";
                    foreach (string fld in fields)
                    {
                        sets += (sets.Length > 0 ? ", " : "") + fld + " = @" + fld;
                        // row[fld] throws for a field the row lacks, which ends in the catch and
                        // returns 0.
                        cmd.Parameters.Add(new SqliteParameter("@" + fld, row[fld]));
                    }

                    if (isNewRecord)
                        cmd.CommandText = "INSERT INTO " + _tblName + " (" + string.Join(", ", fields) + ") VALUES (@" + string.Join(", @", fields) + ")";
                    else
                        cmd.CommandText = "UPDATE " + _tblName + " SET " + sets + " WHERE KeyID = @KeyID";
                    // An UPDATE whose KeyID matches no row also returns 0, without a logged error.
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                gLogs.WriteToLog(ref ex, showErrors, _tblName);
                return 0;
            }
        }
	}
}
