/*
 * Copies data from a Version 5 database into the current one, one table at a time.
 * ImportVersion5Data asks the user to confirm and to pick the source database, then calls six
 * private importers in a fixed order, passing each the same source connection string. Each
 * importer reads the source table's rows where IsDeleted is 'No', maps each row field by field
 * onto a destination row and saves it. Each importer returns the number of rows it saved, or -1
 * after logging an exception. The caller adds up the counts and, after any -1, asks whether to go
 * on. Contacts are imported before contact notes, and the contacts importer also turns a contact's
 * extra people into contact notes.
 */
using BaseModule;
using DataModule;
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using static Microsoft.VisualBasic.Information;

namespace BaseCode6
{
	/// <summary>
	/// Only static methods; the one value they share is the source connection string, which
	/// ImportVersion5Data passes to each importer.
	/// </summary>
	internal sealed class gConvertV5
	{
        /// <summary>
        /// Runs the whole import from the user's side: a confirmation, the choice of source
        /// database, the six table imports in order, and a final message with the total count. The
        /// user can stop after any table that fails.
        /// </summary>
        internal static void ImportVersion5Data()
        {
            // Passed by ref to mData.CreateOrOpenDatabaseByUser, and then handed unchanged to
            // every importer.
            string importSourceConnString = "";
            // Running total of rows saved across all tables, including the extra contact notes
            // that ImportContacts creates.
            int importCount = 0;
            // Result of the latest importer: zero or more is a count of saved rows, and -1 means
            // that importer hit an exception.
            int recordCount = 0;

            try
            {
                if (MessageBox.Show("This utility will import the data from a 1-Step Contacts (Version 5) database into " + "the current database, including Label Maker, File Attachments, Contacts, Contact Notes and " + "Sticky Notes. Do you want to continue?", "Import Version 5 Data?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                // The import runs only when the call returns a non-empty string. If it returns an
                // empty one, the method ends without a message.
                if (mData.CreateOrOpenDatabaseByUser(ref importSourceConnString, false, true).Length > 0)
                {
                    // Each block below follows the same pattern: a non-negative result is added to
                    // importCount, and -1 is never added, so a failed table cannot lower the
                    // total.
                    recordCount = ImportSystemSettings(importSourceConnString);
                    if (recordCount >= 0)
                        importCount += recordCount;
                    else
                    {
                        // Use the failure to ask whether to continue.
                        if (MessageBox.Show("The data import for the " + "System Settings table failed. " + "Do you want to continue importing the remaining tables?", "Continue?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            return;
                    }

                    // Labels go into the system labels table; each source row becomes a new
                    // record.
                    recordCount = ImportLabels(importSourceConnString);
                    if (recordCount >= 0)
                        importCount += recordCount;
                    else
                    {
                        // Use the failure to ask whether to continue.
                        if (MessageBox.Show("The data import for the " + "System Labels table failed. " + "Do you want to continue importing the remaining tables?", "Continue?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            return;
                    }

                    // Attachments are always added as new records, so running the import twice
                    // gives duplicate attachments.
                    recordCount = ImportAttachments(importSourceConnString);
                    if (recordCount >= 0)
                        importCount += recordCount;
                    else
                    {
                        // Use the failure to ask whether to continue.
                        if (MessageBox.Show("The data import for the " + "File Attachments table failed. " + "Do you want to continue importing the remaining tables?", "Continue?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            return;
                    }

                    // The count returned here covers saved contacts plus any contact notes built
                    // from the extra people linked to them.
                    recordCount = ImportContacts(importSourceConnString);
                    if (recordCount >= 0)
                        importCount += recordCount;
                    else
                    {
                        // Use the failure to ask whether to continue.
                        if (MessageBox.Show("The data import for the " + "Contacts table failed. " + "Do you want to continue importing the remaining tables?", "Continue?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            return;
                    }

                    // Sticky notes come before contact notes in this order, but the prompt for
                    // each still names its own table.
                    recordCount = ImportSystemNotes(importSourceConnString);
                    if (recordCount >= 0)
                        importCount += recordCount;
                    else
                    {
                        // Use the failure to ask whether to continue.
                        if (MessageBox.Show("The data import for the " + "Sticky Notes table failed. " + "Do you want to continue importing the remaining tables?", "Continue?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            return;
                    }

                    // Last step. Notes already built by ImportContacts have been saved by now, and
                    // these source notes are added beside them.
                    recordCount = ImportContactNotes(importSourceConnString);
                    if (recordCount >= 0)
                        importCount += recordCount;
                    else
                    {
                        // Use the failure to ask whether to continue.
                        if (MessageBox.Show("The data import for the " + "Contact Notes table failed. " + "Do you want to continue importing the remaining tables?", "Continue?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            return;
                    }

                    // 1 gets its own wording, and any other total, including 0, is
                    // shown with digit grouping, such as "1,234 records".
                    if (importCount == 1)
                        MessageBox.Show("ONE record has been imported into this database.", "Import Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    else
                        MessageBox.Show(Strings.FormatNumber(importCount, 0) + " records have been imported into this database.", "Import Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                // This catch only sees errors from the dialogs, the database choice or the summary
                // message. Each importer catches its own errors and reports them as -1, so a table
                // failure reaches the user through the continue prompt.
                gLogs.WriteToLog(ref ex, true, "");

            }

        }

        // Table Imports
        private static int ImportSystemSettings(string importSourceConnString)
        {
            // Count of rows that saved. It is replaced by -1 if any exception occurs, even after
            // some rows were saved.
            int rtn = 0;
            // Passed by ref to ReferenceToTableObject. Its value is not read afterward in this
            // method.
            bool isOpen = false;
            // Destination table object. If it is null, nothing is imported and the method returns
            // 0, but the finally block still closes the table.
            objSysSettings goTable = (objSysSettings)gBase.ReferenceToTableObject(ref isOpen, gBase._tblSysSettings);
            string tableName = "System_Settings";
            // Deleted source rows are left out. Single quotes are not an issue here because the
            // table name is a fixed literal.
            string selectSql = "SELECT * FROM " + tableName + " WHERE IsDeleted = 'No'";
            DataTable sourceTable = null;
            string[] importFields = null;
            int i = 0;
            int f = 0;

            try
            {
                if (goTable is not null)
                {
                    // Builds the destination field list by removing SystemFields plus its trailing
                    // pipe from the full pipe-delimited field list, then splitting. For example, a
                    // list S1|S2|Name|Phone with SystemFields S1|S2 gives Name and Phone.
                    importFields = Strings.Replace(goTable._fldNames, mData.SystemFields + "|", "").Split('|');
                    // An empty connection string means no rows are read and the result is 0.
                    if (importSourceConnString.Length > 0)
                    {
                        // Underscores become spaces for display, so the message reads "Looking for
                        // System Settings records...".
                        gWait.ShowProgressBar("Looking for " + Strings.Replace(tableName, "_", " ") + " records...");
                        // A null result or zero rows also ends with a return of 0, not -1.
                        sourceTable = gData.ReadDataTable(importSourceConnString, selectSql, tableName: tableName);
                        if (sourceTable is not null)
                        {
                            if (sourceTable.Rows.Count > 0)
                            {
                                // Computed once, so each progress message reads "Importing 3 of
                                // 40..." without recounting the rows.
                                string recCount = sourceTable.Rows.Count.ToString();
                                int loopTo = sourceTable.Rows.Count - 1;
                                for (i = 0; i <= loopTo; i++)
                                {
                                    // The display number is one-based while i is zero-based: i = 0
                                    // shows "Importing 1 of ...".
                                    gWait.ShowProgressBar("Importing " + (i + 1).ToString() + " of " + recCount + "...");
                                    bool isNewRecord = false;
                                    // Settings are matched on System_Settings_ID, unlike the other
                                    // tables, which always insert. A re-import therefore updates
                                    // existing settings instead of duplicating them.
                                    string fldValue = sourceTable.Rows[i]["System_Settings_ID"].ToString();
                                    // Each single quote in the ID is doubled, so an ID of O'Neil
                                    // becomes O''Neil inside the quoted filter literal.
                                    string filter = "System_Settings_ID = '" + fldValue.Replace("'", "''") + "' AND IsDeleted = 'No'";
                                    // Only live destination rows are matched. A deleted row with
                                    // the same ID does not count, so a new record is created
                                    // instead.
                                    DataRow nRow = goTable.ReadDataRowByFilter(filter, false);
                                    // No match: a new record is created and flagged so that
                                    // SaveDataRow is told to insert.
                                    if (nRow is null)
                                    {
                                        nRow = goTable.CreateNewRecord(true, false);
                                        isNewRecord = true;
                                    }
                                    else
                                        nRow.BeginEdit();
                                    // If CreateNewRecord returns null, this source row is skipped
                                    // without counting and without raising an error.
                                    if (nRow is not null)
                                    {
                                        // Upper bound of the field array, so the loop runs over
                                        // every imported field once.
                                        int f_loopTo = importFields.GetUpperBound(0);
                                        for (f = 0; f <= f_loopTo; f++)
                                        {
                                            // SystemDate is cleared rather than copied from the
                                            // source.
                                            if (importFields[f] == "SystemDate")
                                                nRow[importFields[f]] = DBNull.Value;
                                            else
                                                nRow[importFields[f]] = sourceTable.Rows[i][importFields[f]];
                                        }

                                        // Only an existing row was put into edit mode, so only
                                        // that row has its edit ended. A new row was never in edit
                                        // mode.
                                        if (isNewRecord == false)
                                            nRow.EndEdit();
                                        // The second argument tells the save whether to insert or
                                        // update. Only a positive return counts as a saved row.
                                        if (goTable.SaveDataRow(ref nRow, isNewRecord, false, true) > 0)
                                            rtn += 1;
                                        nRow = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The second argument is false here, while the top-level handler passes true.
                gLogs.WriteToLog(ref ex, false, "");

                // A mid-loop failure marks the whole table as failed, though rows saved before it
                // stay in the database.
                rtn = -1;
            }
            finally
            {
                // Clears the progress display whether the import succeeded, failed or found
                // nothing.
                gWait.ShowProgressBar("");
                sourceTable = null;
                importFields = null;
                // Runs on every path, including when goTable was null.
                gBase.CloseAppObject(gBase._tblSysSettings);
            }

            return rtn;

        }

        /// <summary>
        /// Inserts every non-deleted Label_Maker row as a new system label. There is no lookup for
        /// existing labels, so repeated imports add duplicates.
        /// </summary>
        private static int ImportLabels(string importSourceConnString)
        {
            int rtn = 0;
            bool isOpen = false;
            // The object is cast to objDesign. ImportSystemNotes uses the same type for its own
            // table.
            objDesign goTable = (objDesign)gBase.ReferenceToTableObject(ref isOpen, gBase._tblSysLabels);
            string tableName = "Label_Maker";
            // Same filter on IsDeleted as the other importers.
            string selectSql = "Select * FROM " + tableName + " WHERE IsDeleted = 'No'";
            DataTable sourceTable = null;
            string[] importFields = null;
            int i = 0;
            int f = 0;
            try
            {
                if (goTable is not null)
                {
                    // The field list is computed once per table, then reused for every source row.
                    importFields = Strings.Replace(goTable._fldNames, mData.SystemFields + "|", "").Split('|');
                    if (importSourceConnString.Length > 0)
                    {
                        gWait.ShowProgressBar("Looking for " + Strings.Replace(tableName, "_", " ") + " records...");
                        sourceTable = gData.ReadDataTable(importSourceConnString, selectSql, tableName: tableName);
                        if (sourceTable is not null)
                        {
                            if (sourceTable.Rows.Count > 0)
                            {
                                string recCount = sourceTable.Rows.Count.ToString();
                                int loopTo = sourceTable.Rows.Count - 1;
                                for (i = 0; i <= loopTo; i++)
                                {
                                    gWait.ShowProgressBar("Importing " + (i + 1).ToString() + " of " + recCount + "...");
                                    // Each source row gets a fresh record. A null return here
                                    // fails at the first field assignment, and the catch then
                                    // reports -1.
                                    System.Data.DataRow nRow = goTable.CreateNewRecord(true, false);
                                    int f_loopTo = importFields.GetUpperBound(0);
                                    for (f = 0; f <= f_loopTo; f++)
                                    {
                                        // The switch picks a value for each destination field; any
                                        // field not named in a case is copied by its own name.
                                        switch (importFields[f])
                                        {
                                            case "Source_KeyID":
                                            // Both ID fields are left empty rather than copied.
                                            case "System_Labels_ID":
                                                {
                                                    nRow[importFields[f]] = "";
                                                    break;
                                                }

                                            case "Label_Title":
                                                {
                                                    // The destination title takes the source
                                                    // Label_Maker_ID value. The source has no
                                                    // Label_Title column to copy.
                                                    nRow[importFields[f]] = sourceTable.Rows[i]["Label_Maker_ID"];
                                                    break;
                                                }

                                            default:
                                                {
                                                    // Copied by the same column name. A missing source
                                                    // column throws and ends the import of this table
                                                    // with -1.
                                                    nRow[importFields[f]] = sourceTable.Rows[i][importFields[f]];
                                                    break;
                                                }
                                        }
                                    }

                                    // Always saved as an insert.
                                    if (goTable.SaveDataRow(ref nRow, true, false, true) > 0)
                                        rtn += 1;
                                    nRow = null;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gLogs.WriteToLog(ref ex, false, "");

                rtn = -1;
            }
            finally
            {
                gWait.ShowProgressBar("");
                sourceTable = null;
                importFields = null;
                // Releases the labels table on every path.
                gBase.CloseAppObject(gBase._tblSysLabels);
            }

            return rtn;

        }

        /// <summary>
        /// Inserts every non-deleted File_Attachments row as a new attachment record, with a few
        /// fields reset.
        /// </summary>
        private static int ImportAttachments(string importSourceConnString)
        {
            int rtn = 0;
            bool isOpen = false;
            objSysAttach goTable = (objSysAttach)gBase.ReferenceToTableObject(ref isOpen, gBase._tblSysAttach);
            string tableName = "File_Attachments";
            string selectSql = "SELECT * FROM " + tableName + " WHERE IsDeleted = 'No'";
            DataTable sourceTable = null;
            string[] importFields = null;
            int i = 0;
            int f = 0;
            try
            {
                if (goTable is not null)
                {
                    importFields = Strings.Replace(goTable._fldNames, mData.SystemFields + "|", "").Split('|');
                    if (importSourceConnString.Length > 0)
                    {
                        gWait.ShowProgressBar("Looking for " + Strings.Replace(tableName, "_", " ") + " records...");
                        sourceTable = gData.ReadDataTable(importSourceConnString, selectSql, tableName: tableName);
                        if (sourceTable is not null)
                        {
                            if (sourceTable.Rows.Count > 0)
                            {
                                string recCount = sourceTable.Rows.Count.ToString();
                                int loopTo = sourceTable.Rows.Count - 1;
                                for (i = 0; i <= loopTo; i++)
                                {
                                    gWait.ShowProgressBar("Importing " + (i + 1).ToString() + " of " + recCount + "...");
                                    // Always a new record; there is no matching against
                                    // attachments already in the destination.
                                    System.Data.DataRow nRow = goTable.CreateNewRecord(true, false);
                                    int f_loopTo = importFields.GetUpperBound(0);
                                    for (f = 0; f <= f_loopTo; f++)
                                    {
                                        switch (importFields[f])
                                        {
                                            case "System_Attachments_ID":
                                            // The ID and File_Details are set to empty strings
                                            // instead of being copied.
                                            case "File_Details":
                                                {
                                                    nRow[importFields[f]] = "";
                                                    break;
                                                }

                                            // Date_Edited is cleared to a database null, not an
                                            // empty string.
                                            case "Date_Edited":
                                                {
                                                    nRow[importFields[f]] = DBNull.Value;
                                                    break;
                                                }

                                            default:
                                                {
                                                    // Same-name copy for all remaining fields. A source
                                                    // row must have each of these columns, or the import
                                                    // of this table fails with -1.
                                                    nRow[importFields[f]] = sourceTable.Rows[i][importFields[f]];
                                                    break;
                                                }
                                        }
                                    }

                                    // Insert mode, as with labels.
                                    if (goTable.SaveDataRow(ref nRow, true, false, true) > 0)
                                        rtn += 1;
                                    nRow = null;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gLogs.WriteToLog(ref ex, false, "");

                rtn = -1;
            }
            finally
            {
                gWait.ShowProgressBar("");
                sourceTable = null;
                importFields = null;
                // Released in finally, so a failed save still closes the table.
                gBase.CloseAppObject(gBase._tblSysAttach);
            }

            return rtn;

        }

        /// <summary>
        /// Moves Contacts_Manager rows into the contacts table. It renames some fields, fixes
        /// others to defaults and merges phone and name details from the source Contacts table.
        /// Every other linked person becomes a contact note, and those notes are saved after all
        /// contacts.
        /// </summary>
        private static int ImportContacts(string importSourceConnString)
        {
            int rtn = 0;
            bool isOpen = false;
            // Column list for the in-memory table that holds the generated contact notes. Its 20
            // names line up by position with the 20 types in newTableTypes.
            string newTableFields = "KeyID|IsActive|IsDeleted|IsEdited|Editor|EditDate|Contacts_ID|Contact_Date|" + "Communication_Type|Contact_Month|Contact_Year|Person_Name|Customer_Request|" + "Contact_Subject|Notes|Mileage|Time_Spent|Contacts_KeyID|DupCheck|Contact_Notes_ID";
            // EditDate is NUMERIC because the notes store DateTime.Now.ToOADate(), a double. Notes
            // is TEXT because it holds the multi-line summary built below.
            string newTableTypes = "VARCHAR|VARCHAR|VARCHAR|VARCHAR|VARCHAR|NUMERIC|VARCHAR|DATETIME|" + "VARCHAR|VARCHAR|VARCHAR|VARCHAR|VARCHAR|VARCHAR|TEXT|NUMERIC|NUMERIC|VARCHAR|VARCHAR|VARCHAR";
            // Collects generated contact notes during the contact loop, so they can be saved in
            // one pass once every contact is in.
            DataTable xTable = null;

            // Opens the contacts table from gApp rather than gBase, unlike the three system
            // tables.
            objContacts goTable = (objContacts)gBase.ReferenceToTableObject(ref isOpen, gApp._tblContacts);
            string tableName = "Contacts_Manager";
            string selectSql = "SELECT * FROM " + tableName + " WHERE IsDeleted = 'No'";
            DataTable sourceTable = null;
            string[] importFields = null;
            int i = 0;
            int f = 0;

            try
            {
                if (goTable is not null)
                {
                    // The empty table is built before any source rows are read, so it exists even
                    // if the source read fails.
                    xTable = mData.CreateEmptyTable(ref newTableFields, ref newTableTypes, "Contact_Notes", false);
                    importFields = Strings.Replace(goTable._fldNames, mData.SystemFields + "|", "").Split('|');
                    if (importSourceConnString.Length > 0)
                    {
                        gWait.ShowProgressBar("Looking for " + Strings.Replace(tableName, "_", " ") + " records...");
                        sourceTable = gData.ReadDataTable(importSourceConnString, selectSql, tableName: tableName);
                        if (sourceTable is not null)
                        {
                            if (sourceTable.Rows.Count > 0)
                            {
                                string recCount = sourceTable.Rows.Count.ToString();
                                int loopTo = sourceTable.Rows.Count - 1;
                                for (i = 0; i <= loopTo; i++)
                                {
                                    gWait.ShowProgressBar("Importing " + (i + 1).ToString() + " of " + recCount + "...");
                                    // Always a new record; contacts are not matched against
                                    // existing ones.
                                    DataRow nRow = goTable.CreateNewRecord(true, false);
                                    // Copies the source key, so the new contact keeps the KeyID
                                    // that the source Contacts rows and the generated notes refer
                                    // to.
                                    nRow["KeyID"] = sourceTable.Rows[i]["KeyID"];
                                    // Starting value for Primary_Contact. It is replaced only when
                                    // empty, by the name from the matching source Contacts row.
                                    string contactName = sourceTable.Rows[i]["Contact_Name_1"].ToString();
                                    int f_loopTo = importFields.GetUpperBound(0);
                                    for (f = 0; f <= f_loopTo; f++)
                                    {
                                        switch (importFields[f])
                                        {
                                            // These fields are written together in the Phone_1
                                            // case. Skipping them here means their place in the
                                            // field list cannot overwrite that merged value.
                                            case "Phone_2":
                                            case "Phone_3":
                                            case "Primary_Contact":
                                                {
                                                    break;
                                                }

                                            // Skipped for the same reason: Image_1 may already
                                            // hold a value set in the Phone_1 case.
                                            case "Image_1":
                                                {
                                                    // This won't show up in the form because image-1 doesn't appear until assigned an image.
                                                    break;
                                                }
                                            case "Create_Date":
                                                {
                                                    // Stored as today's date, not the source creation
                                                    // date.
                                                    nRow[importFields[f]] = DateTime.Today;
                                                        break;
                                                }

                                            case "City_Name":
                                                {
                                                    // The source column is named City rather than
                                                    // City_Name.
                                                    nRow[importFields[f]] = sourceTable.Rows[i]["City"];
                                                        break;
                                                }

                                            case "State_Name":
                                                {
                                                    // The source column is named State rather than
                                                    // State_Name.
                                                    nRow[importFields[f]] = sourceTable.Rows[i]["State"];
                                                        break;
                                                }

                                            case "Full_Address":
                                            case "Sales_Tax_No":
                                            case "Alternate_Billing_Address":
                                            case "Copy_Tag":
                                            case "Alternate_Billing_ID":
                                            case "Alternate_Billing_KeyID":
                                                {
                                                    // These fields have no source equivalent and start
                                                    // as empty strings.
                                                    nRow[importFields[f]] = "";
                                                        break;
                                                }

                                            case "Contact_Links":
                                            case "Contact_Age":
                                                {
                                                    // Numeric fields with no source value start at 0.
                                                    nRow[importFields[f]] = 0;
                                                        break;
                                                }

                                            case "Sales_Tax_Exempt":
                                                {
                                                    // Every imported contact is marked as not tax
                                                    // exempt.
                                                    nRow[importFields[f]] = "No";
                                                        break;
                                                }

                                            case "Contacts_ID":
                                                {
                                                    // a number, we can mirror this from the source database and this will be relationaly exactly the same in the new database
                                                    nRow[importFields[f]] = sourceTable.Rows[i]["Contacts_Manager_ID"];
                                                        break;
                                                }

                                            case "Phone_1":
                                                {

                                                    // Set the phone numbers
                                                    string phone1 = sourceTable.Rows[i][importFields[f]].ToString().Trim();
                                                    // Phone_2 and Phone_3 are read here from the source
                                                    // row even though their own switch cases are
                                                    // skipped.
                                                    string phone2 = sourceTable.Rows[i]["Phone_2"].ToString().Trim();
                                                    string phone3 = sourceTable.Rows[i]["Phone_3"].ToString().Trim();

                                                    // Now look for more contact info in the additional records in Contacts that match this record
                                                    string cKeyid = sourceTable.Rows[i]["KeyID"].ToString().Trim();
                                                    if (cKeyid.Length > 0)
                                                    {
                                                        // The key's single quotes are doubled before being
                                                        // placed in the quoted SQL literal. The source
                                                        // database is queried once per contact.
                                                        string lSql = "SELECT * FROM Contacts WHERE Contacts_Manager_KeyID = '" + cKeyid.Replace("'", "''") + "'" + " AND IsDeleted = 'No'";
                                                        // A null result or zero rows leaves the phones and
                                                        // name as read from Contacts_Manager.
                                                        DataTable contactsTable = gData.ReadDataTable(importSourceConnString, lSql, tableName: "Contacts");
                                                        if (contactsTable is not null)
                                                        {
                                                            if (contactsTable.Rows.Count > 0)
                                                            {
                                                                IEnumerator enumRows = contactsTable.Rows.GetEnumerator();
                                                                while (enumRows.MoveNext())
                                                                {
                                                                    DataRow rr = (DataRow)enumRows.Current;
                                                                    // The linked row whose KeyID equals the contact's
                                                                    // own KeyID is treated as the main person. Every
                                                                    // other linked row becomes a separate note.
                                                                    if (rr["KeyID"].ToString() == cKeyid)
                                                                    { 
                                                                        // The record in the table to look for that matches the original
                                                                        // Now look for more contact info
                                                                        if (phone1.Length == 0)
                                                                            phone1 = rr["Work_Phone"].ToString().Trim();
                                                                        if (phone2.Length == 0)
                                                                            phone2 = rr["Cell_Phone"].ToString().Trim();
                                                                        if (phone3.Length == 0)
                                                                            phone3 = rr["Home_Phone"].ToString().Trim();
                                                                        if (contactName.Length == 0)
                                                                            contactName = rr["Contact_Name"].ToString().Trim();
                                                                        // Image and birthdays are copied from the main row
                                                                        // as they are, so any earlier value in these fields
                                                                        // is replaced.
                                                                        nRow["Image_1"] = rr["Contact_Image"];
                                                                        nRow["Contact_Birthday"] = rr["Date_Of_Birth"];
                                                                        nRow["Contact_Next_Birthday"] = rr["Next_Birthday"];
                                                                    }
                                                                    else
                                                                    {
                                                                        // Make a Contact Note out of this.
                                                                        DataRow noteRow = xTable.NewRow();
                                                                        // Each note gets a fresh unique key, because xTable
                                                                        // rows are saved as inserts.
                                                                        noteRow["KeyID"] = mData.CreateUniqueID();
                                                                        noteRow["IsActive"] = "Yes";
                                                                        noteRow["IsDeleted"] = "No";
                                                                        noteRow["IsEdited"] = "No";
                                                                        noteRow["Editor"] = "";
                                                                        // Stored as an OLE Automation date number, which
                                                                        // matches the NUMERIC type declared for EditDate.
                                                                        noteRow["EditDate"] = DateTime.Now.ToOADate();
                                                                        noteRow["Contacts_ID"] = sourceTable.Rows[i]["Contacts_Manager_ID"].ToString().Trim();
                                                                        noteRow["Contact_Date"] = DateTime.Today;
                                                                        noteRow["Communication_Type"] = "Unknown";
                                                                        // The full month name, such as "March", stored as
                                                                        // text.
                                                                        noteRow["Contact_Month"] = Strings.Format(DateTime.Today, "MMMM");
                                                                        // The year is stored as text, such as "2024".
                                                                        noteRow["Contact_Year"] = DateTime.Today.Year.ToString();
                                                                        noteRow["Person_Name"] = rr["Contact_Name"].ToString();
                                                                        noteRow["Customer_Request"] = "No";
                                                                        // Every generated note shares this subject and the
                                                                        // "Unknown" communication type.
                                                                        noteRow["Contact_Subject"] = "Additional Contact";
                                                                        // Make a Note
                                                                        string simpleNote = "";
                                                                        string tmpS = rr["Work_Phone"].ToString().Trim();
                                                                        if (tmpS.Length > 0)
                                                                            simpleNote = "Work Phone: " + tmpS + "\r\n";
                                                                        tmpS = rr["Cell_Phone"].ToString().Trim();
                                                                        if (tmpS.Length > 0)
                                                                            simpleNote = simpleNote + "Cell Phone: " + tmpS + "\r\n";
                                                                        tmpS = rr["Home_Phone"].ToString().Trim();
                                                                        if (tmpS.Length > 0)
                                                                            simpleNote = simpleNote + "Home Phone: " + tmpS + "\r\n";
                                                                        tmpS = rr["Job_Title"].ToString().Trim();
                                                                        if (tmpS.Length > 0)
                                                                            simpleNote = simpleNote + "Job Title: " + tmpS + "\r\n";
                                                                        tmpS = rr["Work_Email"].ToString().Trim();
                                                                        if (tmpS.Length > 0)
                                                                            simpleNote = simpleNote + "Work Email: " + tmpS + "\r\n";
                                                                        tmpS = rr["Personal_Email"].ToString().Trim();
                                                                        if (tmpS.Length > 0)
                                                                            simpleNote = simpleNote + "Personal Email: " + tmpS + "\r\n";
                                                                        tmpS = rr["Date_Of_Birth"].ToString().Trim();
                                                                        // A birth date is added to the note only when IsDate
                                                                        // accepts the text. It is then written in the short
                                                                        // date format of the current culture.
                                                                        if (tmpS.Length > 0 && IsDate(tmpS))
                                                                        {
                                                                            simpleNote = simpleNote + "Date of Birth: " + Conversions.ToDate(tmpS).ToShortDateString() + "\r\n";
                                                                            // The contact's birthday is filled from an extra
                                                                            // person only when it is still empty after the main
                                                                            // row and any earlier notes.
                                                                            if (nRow["Contact_Birthday"].ToString().Length == 0)
                                                                                nRow["Contact_Birthday"] = Conversions.ToDate(tmpS);
                                                                        }

                                                                        tmpS = rr["Home_Address"].ToString().Trim();
                                                                        if (tmpS.Length > 0)
                                                                            simpleNote = simpleNote + "Home Address: " + tmpS + "\r\n";
                                                                        tmpS = rr["Notes"].ToString().Trim();
                                                                        if (tmpS.Length > 0)
                                                                            simpleNote = simpleNote + "Original Notes: " + tmpS + "\r\n";
                                                                        // An extra person with none of these values gets a
                                                                        // note with an empty Notes field.
                                                                        noteRow["Notes"] = simpleNote;
                                                                        noteRow["Mileage"] = 0;
                                                                        noteRow["Time_Spent"] = 0;
                                                                        // Links the note back to the imported contact
                                                                        // through the contact's source KeyID.
                                                                        noteRow["Contacts_KeyID"] = cKeyid;
                                                                        noteRow["Contacts_ID"] = sourceTable.Rows[i]["Contacts_Manager_ID"];
                                                                        noteRow["DupCheck"] = "";
                                                                        noteRow["Contact_Notes_ID"] = "";
                                                                        // The note is only held in memory here and is saved
                                                                        // after the contact loop ends.
                                                                        xTable.Rows.Add(noteRow);
                                                                    }
                                                                }
                                                            }

                                                            // Drops the reference to the linked rows once this
                                                            // contact's details have been merged.
                                                            contactsTable = null;
                                                        }
                                                    }
                                                    // The merged values are written together once all
                                                    // linked rows have been seen.
                                                    nRow[importFields[f]] = phone1;
                                                    nRow["Phone_2"] = phone2;
                                                    nRow["Phone_3"] = phone3;
                                                    nRow["Primary_Contact"] = contactName;
                                                        break;
                                                }

                                            default:
                                                {
                                                    // Unlike the other importers, a field with no
                                                    // same-named source column is left at its new-record
                                                    // value and does not throw.
                                                    if (sourceTable.Columns.Contains(importFields[f]))
                                                        nRow[importFields[f]] = sourceTable.Rows[i][importFields[f]];
                                                        break;
                                                }
                                        }
                                    }

                                    // Contacts are inserted one by one. A failed save is not
                                    // counted but does not stop the loop.
                                    if (goTable.SaveDataRow(ref nRow, true, false, true) > 0)
                                        rtn += 1;
                                    nRow = null;
                                }

                                // Fill extra Contact Notes if we found any
                                if (xTable.Rows.Count > 0)
                                {
                                    // Reuses isOpen. The notes table is opened only when there is
                                    // at least one generated note.
                                    objCtNotes cTable = (objCtNotes)gBase.ReferenceToTableObject(ref isOpen, gApp._tblContactNotes);
                                    if (cTable is not null)
                                    {
                                        IEnumerator loopEnum = xTable.Rows.GetEnumerator();
                                        while (loopEnum.MoveNext())
                                        {
                                            // Each in-memory note row is passed straight to
                                            // SaveDataRow as a new record.
                                            DataRow nRow = (DataRow)loopEnum.Current;
                                            // commit it
                                            if (cTable.SaveDataRow(ref nRow, true, false, true) > 0)
                                                rtn += 1;
                                        }

                                        // Closed here on success. If an exception occurs after
                                        // this table is opened, the finally block closes only the
                                        // contacts table.
                                        gBase.CloseAppObject(gApp._tblContactNotes);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gLogs.WriteToLog(ref ex, false, "");

                // The whole table is marked as failed. Contacts and notes saved before the error
                // remain.
                rtn = -1;
            }
            finally
            {
                gWait.ShowProgressBar("");
                sourceTable = null;
                xTable = null;
                importFields = null;
                // Only the contacts table is closed here; the notes table is closed in the block
                // above.
                gBase.CloseAppObject(gApp._tblContacts);
            }

            return rtn;
        }

        /// <summary>
        /// Inserts every non-deleted source Contact_Notes row as a new contact note. Several fields
        /// are renamed to fit the destination schema.
        /// </summary>
        private static int ImportContactNotes(string importSourceConnString)
        {
            int rtn = 0;
            bool isOpen = false;
            // The same table object type and table that ImportContacts uses for its generated
            // notes.
            objCtNotes goTable = (objCtNotes)gBase.ReferenceToTableObject(ref isOpen, gApp._tblContactNotes);
            string tableName = "Contact_Notes";
            string selectSql = "SELECT * FROM " + tableName + " WHERE IsDeleted = 'No'";
            DataTable sourceTable = null;
            string[] importFields = null;
            int i = 0;
            int f = 0;
            try
            {
                if (goTable is not null)
                {
                    importFields = Strings.Replace(goTable._fldNames, mData.SystemFields + "|", "").Split('|');
                    if (importSourceConnString.Length > 0)
                    {
                        gWait.ShowProgressBar("Looking for " + Strings.Replace(tableName, "_", " ") + " records...");
                        sourceTable = gData.ReadDataTable(importSourceConnString, selectSql, tableName: tableName);
                        if (sourceTable is not null)
                        {
                            if (sourceTable.Rows.Count > 0)
                            {
                                string recCount = sourceTable.Rows.Count.ToString();
                                int loopTo = sourceTable.Rows.Count - 1;
                                for (i = 0; i <= loopTo; i++)
                                {
                                    gWait.ShowProgressBar("Importing " + (i + 1).ToString() + " of " + recCount + "...");
                                    // Always a new record, so these notes sit beside any generated
                                    // by ImportContacts.
                                    System.Data.DataRow nRow = goTable.CreateNewRecord(true, false);
                                    int f_loopTo = importFields.GetUpperBound(0);
                                    for (f = 0; f <= f_loopTo; f++)
                                    {
                                        switch (importFields[f])
                                        {
                                            case "Contacts_ID":
                                                {
                                                    // The source contact ID links the note to the
                                                    // contact imported with that same ID.
                                                    nRow[importFields[f]] = sourceTable.Rows[i]["Contacts_Manager_ID"];
                                                    break;
                                                }

                                            case "Contact_Date":
                                                {
                                                    // Start_Date becomes the note's contact date.
                                                    nRow[importFields[f]] = sourceTable.Rows[i]["Start_Date"];
                                                    break;
                                                }

                                            case "Communication_Type":
                                                {
                                                    // The source activity type becomes the communication
                                                    // type.
                                                    nRow[importFields[f]] = sourceTable.Rows[i]["Activity_Type"];
                                                        break;
                                                }

                                            case "Person_Name":
                                                {
                                                    // Same-purpose source column under a different name.
                                                    nRow[importFields[f]] = sourceTable.Rows[i]["Contact_Name"];
                                                        break;
                                                }

                                            case "Contacts_KeyID":
                                                {
                                                    // Keeps the link to the contact's source KeyID,
                                                    // which ImportContacts copied onto the new contact.
                                                    nRow[importFields[f]] = sourceTable.Rows[i]["Contacts_Manager_KeyID"];
                                                        break;
                                                }

                                            case "Contact_Subject":
                                                {
                                                    // A database null becomes a .NET null here and is
                                                    // then stored as an empty string.
                                                    string subject = sourceTable.Rows[i]["Activity_Description"] is DBNull ? null : Conversions.ToString(sourceTable.Rows[i]["Activity_Description"]);
                                                    if (subject is not null)
                                                    {
                                                        // Subjects are cut to fit a short field: a
                                                        // 100-character description keeps its first 80
                                                        // characters, while an 80-character one is kept
                                                        // whole.
                                                        if (subject.Length > 80)
                                                            subject = subject.Substring(0, 80);
                                                    }
                                                    else
                                                        subject = "";
                                                    nRow[importFields[f]] = subject;
                                                        break;
                                                }

                                            case "DupCheck":
                                                {
                                                    // Cleared, as on the notes generated by
                                                    // ImportContacts.
                                                    nRow[importFields[f]] = "";
                                                        break;
                                                }

                                            default:
                                                {
                                                    // Same-name copy. A destination field missing from
                                                    // the source makes this table's import return -1.
                                                    nRow[importFields[f]] = sourceTable.Rows[i][importFields[f]];
                                                        break;
                                                }
                                        }
                                    }

                                    // Insert mode; a failed save is not counted and the loop goes
                                    // on.
                                    if (goTable.SaveDataRow(ref nRow, true, false, true) > 0)
                                        rtn += 1;
                                    nRow = null;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gLogs.WriteToLog(ref ex, false, "");

                rtn = -1;
            }
            finally
            {
                gWait.ShowProgressBar("");
                sourceTable = null;
                importFields = null;
                // Closes the contact notes table on every path.
                gBase.CloseAppObject(gApp._tblContactNotes);
            }

            return rtn;

        }

        /// <summary>
        /// Inserts every non-deleted Sticky_Notes row as a new system note, mapping the ID and
        /// parent key from the source.
        /// </summary>
        private static int ImportSystemNotes(string importSourceConnString)
        {
            int rtn = 0;
            bool isOpen = false;
            // Cast to objDesign, the same type used for labels.
            objDesign goTable = (objDesign)gBase.ReferenceToTableObject(ref isOpen, gBase._tblSysNotes);
            string tableName = "Sticky_Notes";
            string selectSql = "SELECT * FROM " + tableName + " WHERE IsDeleted = 'No'";
            DataTable sourceTable = null;
            string[] importFields = null;
            int i = 0;
            int f = 0;
            try
            {
                if (goTable is not null)
                {
                    importFields = Strings.Replace(goTable._fldNames, mData.SystemFields + "|", "").Split('|');
                    if (importSourceConnString.Length > 0)
                    {
                        gWait.ShowProgressBar("Looking for " + Strings.Replace(tableName, "_", " ") + " records...");
                        sourceTable = gData.ReadDataTable(importSourceConnString, selectSql, tableName: tableName);
                        if (sourceTable is not null)
                        {
                            if (sourceTable.Rows.Count > 0)
                            {
                                string recCount = sourceTable.Rows.Count.ToString();
                                int loopTo = sourceTable.Rows.Count - 1;
                                for (i = 0; i <= loopTo; i++)
                                {
                                    gWait.ShowProgressBar("Importing " + (i + 1).ToString() + " of " + recCount + "...");
                                    System.Data.DataRow nRow = goTable.CreateNewRecord(true, false);

                                    int f_loopTo = importFields.GetUpperBound(0);
                                    for (f = 0; f <= f_loopTo; f++)
                                    {
                                        switch (importFields[f])
                                        {
                                            case "System_Notes_ID":
                                                {
                                                    // The note ID takes the source Sticky_Notes_ID.
                                                    nRow[importFields[f]] = sourceTable.Rows[i]["Sticky_Notes_ID"];
                                                    break;
                                                }

                                            case "Parent_KeyID":
                                                {
                                                    // The parent key takes the source row's own KeyID.
                                                    nRow[importFields[f]] = sourceTable.Rows[i]["KeyID"];
                                                    break;
                                                }

                                            case "ParentIDField":
                                                {
                                                    // Cleared, since the source row has no matching
                                                    // value.
                                                    nRow[importFields[f]] = "";
                                                    break;
                                                }

                                            default:
                                                {
                                                    // Same-name copy for all other fields. A missing
                                                    // source column fails this table with -1.
                                                    nRow[importFields[f]] = sourceTable.Rows[i][importFields[f]];
                                                    break;
                                                }
                                        }
                                    }

                                    // Always inserted; a repeated import adds duplicate sticky
                                    // notes.
                                    if (goTable.SaveDataRow(ref nRow, true, false, true) > 0)
                                        rtn += 1;
                                    nRow = null;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gLogs.WriteToLog(ref ex, false, "");

                rtn = -1;
            }
            finally
            {
                gWait.ShowProgressBar("");
                sourceTable = null;
                importFields = null;
                // Releases the sticky notes table on every path.
                gBase.CloseAppObject(gBase._tblSysNotes);
            }

            return rtn;
        }
    }
}
