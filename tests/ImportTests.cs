/*
 * Checks the version 5 import end to end through the captions seen and the rows left in the
 * current database. Each test builds its source from one SQL script plus per-test changes, runs
 * the import while a UI timer answers, and then reads tables back through gData. The assertions
 * cover field mappings, numbering of blank IDs, matching on a second run, extra people becoming
 * notes, and how a failed table or row is handled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BaseCode6;
using DataModule;
using Mono.Data.Sqlite;
using Xunit;

namespace BaseCode6.Tests
{
    // Each test runs the import as the start does, on a new current database, against a version 5
    // database built here, and answers the real dialogs by their captions.
    public class ImportTests
    {
        /// <summary>
        /// Seven source tables: s3 is marked deleted and expected to be left out, Label_Maker_ID
        /// holds titles, File_Attachments has no ID, cn2's ID is blank, and the Contacts rows keyed
        /// cm1 and cm2 are the ones expected to fill their manager's empty fields.
        /// </summary>
        private const string Version5Sql = @"
CREATE TABLE System_Settings (KeyID, IsDeleted, System_Settings_ID, Setting_Name, Setting_Value);
INSERT INTO System_Settings VALUES ('s1','No','1','Company','Acme'), ('s2','No','2','Theme','Blue'), ('s3','Yes','3','Old','x');
CREATE TABLE Label_Maker (KeyID, IsDeleted, Label_Maker_ID, Label_Design);
INSERT INTO Label_Maker VALUES ('l1','No','Address','<a/>'), ('l2','No','Shipping','<s/>');
CREATE TABLE File_Attachments (KeyID, IsDeleted, File_Name, File_Path);
INSERT INTO File_Attachments VALUES ('f1','No','a.pdf','docs/a.pdf'), ('f2','No','b.txt','docs/b.txt');
CREATE TABLE Contacts_Manager (KeyID, IsDeleted, Contacts_Manager_ID, Contact_Name_1, Company_Name, Street_Address, City, State, Zip_Code, Phone_1, Phone_2, Phone_3, Notes);
INSERT INTO Contacts_Manager VALUES ('cm1','No','7','','Acme Ltd','1 Main St','Springfield','IL','62701','','555-2222','','first'),
 ('cm2','No','9','Bob Jones','Jones Co','2 Elm St','Shelbyville','IL','62565','555-9999','','','second');
CREATE TABLE Contacts (KeyID, IsDeleted, Contacts_Manager_KeyID, Contact_Name, Work_Phone, Cell_Phone, Home_Phone, Job_Title, Work_Email, Personal_Email,
 Date_Of_Birth DATETIME, Next_Birthday DATETIME, Home_Address, Notes, Contact_Image);
INSERT INTO Contacts VALUES ('cm1','No','cm1','Alice Smith','555-1111','555-0000','555-3333','','','','1970-05-01',NULL,'','','alice.png'),
 ('cm2','No','cm2','Robert Jones','555-8888','555-7777','','','','',NULL,NULL,'','','');
CREATE TABLE Sticky_Notes (KeyID, IsDeleted, Sticky_Notes_ID, Note_Text);
INSERT INTO Sticky_Notes VALUES ('n1','No','1','Call back'), ('n2','No','2','Order paper');
CREATE TABLE Contact_Notes (KeyID, IsDeleted, Contact_Notes_ID, Contacts_Manager_ID, Contacts_Manager_KeyID, Start_Date DATETIME, Activity_Type, Contact_Name,
 Activity_Description, Contact_Month, Contact_Year, Customer_Request, Notes, Mileage NUMERIC, Time_Spent NUMERIC);
INSERT INTO Contact_Notes VALUES ('cn1','No','20','7','cm1','2020-03-04','Phone','Alice Smith','Order','March','2020','No','',12.5,1),
 ('cn2','No','','9','cm2','2021-06-07','Email','Bob Jones','Quote','June','2021','Yes','',0,2);";

        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "BaseCode6.Tests." + Guid.NewGuid().ToString("N"));

        public ImportTests()
        {
            Directory.CreateDirectory(_folder);
            mData._connString = "Data Source=" + Path.Combine(_folder, "Contacts.db") + ";Version=3;";
        }

        /// <summary>
        /// The SQL may hold several statements, as the version 5 script does.
        /// </summary>
        private static void Execute(string connString, string sql)
        {
            using (SqliteConnection conn = new SqliteConnection(connString))
            using (SqliteCommand cmd = new SqliteCommand(sql, conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        // Builds the version 5 database, then runs extraSql on it; returns its file.
        private string Version5Database(string extraSql = "")
        {
            // A new file per call keeps two runs in one test from reading the same source.
            string file = Path.Combine(_folder, "v5-" + Guid.NewGuid().ToString("N") + ".db");
            Execute("Data Source=" + file + ";Version=3;", Version5Sql + extraSql);
            return file;
        }

        // Runs the import; a timer answers each dialog by its caption: the picker with the file to open,
        // or Cancel when that is null. Returns the captions answered, in order.
        private static List<string> RunImport(DialogResult firstAnswer, string pickerAnswer, DialogResult continueAnswer = DialogResult.Yes)
        {
            // A DialogResult answer closes its form with that result; any other answer belongs to
            // the picker.
            Dictionary<string, object> answers = new Dictionary<string, object>
            {
                { "Import Version 5 Data?", firstAnswer },
                { "Open Database", pickerAnswer },
                { "Continue?", continueAnswer },
                { "Import Complete", DialogResult.OK },
                { "Error", DialogResult.OK },
            };
            List<string> seen = new List<string>();
            // A form still open on a later tick is answered once, so each dialog adds one caption.
            HashSet<Form> handled = new HashSet<Form>();
            using (Timer timer = new Timer())
            {
                // This Windows Forms timer ticks on the UI thread, so it fires only while a
                // message loop runs, such as a modal dialog's.
                timer.Interval = 100;
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        // Forms with other captions, such as the wait window, are passed over.
                        if (handled.Contains(form) || !answers.TryGetValue(form.Text, out object answer))
                            continue;
                        handled.Add(form);
                        seen.Add(form.Text);
                        if (answer is DialogResult result)
                        {
                            form.DialogResult = result;
                            continue;
                        }
                        Control[] controls = form.Controls.Cast<Control>().ToArray();
                        if (answer is string file)
                            controls.OfType<ComboBox>().First(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                        controls.OfType<Button>().First(button => button.Text == (answer is null ? "Cancel" : "Open")).PerformClick();
                    }
                };
                timer.Start();
                gConvertV5.ImportVersion5Data();
            }
            return seen;
        }

        private static DataTable Read(string sql)
        {
            // Returns null after logging when the query fails, such as on a missing table.
            return gData.ReadDataTable(mData._connString, sql);
        }

        // The first column of the rows that the query returns.
        private static IEnumerable<object> Column(string sql)
        {
            return Read(sql).Rows.Cast<DataRow>().Select(r => r[0]);
        }

        private static int Count(string table)
        {
            DataTable rows = Read("SELECT * FROM " + table);
            // A missing table and an empty one both count 0, so tests can check tables the import
            // never created.
            return rows is null ? 0 : rows.Rows.Count;
        }

        [Fact]
        public void ImportCopiesEveryTableWithItsMappings()
        {
            List<string> seen = RunImport(DialogResult.Yes, Version5Database());

            // With every step succeeding, no Continue? question appears.
            Assert.Equal(new[] { "Import Version 5 Data?", "Open Database", "Import Complete" }, seen);
            // Three settings in, two out: s3 is marked deleted.
            Assert.Equal(2, Count("System_Settings"));
            Assert.Equal("Blue", Read("SELECT Setting_Value FROM System_Settings WHERE System_Settings_ID = '2'").Rows[0][0]);
            // Label IDs are numbered 1 and 2 while the old Label_Maker_ID text becomes the title.
            Assert.Equal(new[] { "1|Address|<a/>", "2|Shipping|<s/>" },
                Column("SELECT System_Labels_ID || '|' || Label_Title || '|' || Label_Design FROM System_Labels ORDER BY 1"));
            Assert.Equal(new[] { "1|a.pdf|docs/a.pdf", "2|b.txt|docs/b.txt" },
                Column("SELECT System_Attachments_ID || '|' || File_Name || '|' || File_Path FROM System_Attachments ORDER BY 1"));
            // Contacts keep the manager's ID and key; City and State land in City_Name and
            // State_Name.
            Assert.Equal(new[] { "7|cm1|Acme Ltd|Springfield|IL|first", "9|cm2|Jones Co|Shelbyville|IL|second" },
                Column("SELECT Contacts_ID || '|' || KeyID || '|' || Company_Name || '|' || City_Name || '|' || State_Name || '|' || Notes FROM Contacts ORDER BY 1"));
            Assert.Equal(new[] { "1|n1|Call back", "2|n2|Order paper" },
                Column("SELECT System_Notes_ID || '|' || Parent_KeyID || '|' || Note_Text FROM System_Notes ORDER BY 1"));
            // cn2's blank ID becomes 21, one past the largest stored ID 20; its Mileage 0 stays 0.
            Assert.Equal(new[] { "20|7|cm1|Phone|Alice Smith|Order|12.5", "21|9|cm2|Email|Bob Jones|Quote|0" },
                Column("SELECT Contact_Notes_ID || '|' || Contacts_ID || '|' || Contacts_KeyID || '|' || Communication_Type || '|' || Person_Name || '|' || Contact_Subject || '|' || Mileage FROM Contact_Notes ORDER BY 1"));
        }

        [Fact]
        public void SecondRunEditsSettingsInPlaceAndInsertsLabelsAgain()
        {
            RunImport(DialogResult.Yes, Version5Database());
            // The second source changes s2's value while the same current database is reused.
            RunImport(DialogResult.Yes, Version5Database("UPDATE System_Settings SET Setting_Value = 'Red' WHERE KeyID = 's2';"));

            // Settings are matched to the existing rows and updated, staying two.
            Assert.Equal(new[] { "1|Acme", "2|Red" },
                Column("SELECT System_Settings_ID || '|' || Setting_Value FROM System_Settings ORDER BY 1"));
            // Labels are not matched: the second run adds two more, numbered 3 and 4.
            Assert.Equal(new[] { "1", "2", "3", "4" },
                Column("SELECT System_Labels_ID FROM System_Labels ORDER BY 1"));
        }

        [Fact]
        public void ExtraPeopleFillTheContactAndBecomeContactNotes()
        {
            // p2 and p3 are extra people under cm1, besides the row that shares cm1's key.
            RunImport(DialogResult.Yes, Version5Database(
                "INSERT INTO Contacts VALUES ('p2','No','cm1','Carl Smith','555-4444','','','Buyer','carl@acme.test','','1980-02-03',NULL,'3 Oak St','likes golf','')," +
                " ('p3','No','cm1','Dana Smith','','555-5555','','','','',NULL,NULL,'','','');"));

            DataTable contacts = Read("SELECT * FROM Contacts ORDER BY Contacts_ID");
            // cm1's own name and first phone are empty, so its main person's fill them; its second phone stays.
            Assert.Equal(new object[] { "Alice Smith", "555-1111", "555-2222", "555-3333", "alice.png", new DateTime(1970, 5, 1) },
                new[] { "Primary_Contact", "Phone_1", "Phone_2", "Phone_3", "Image_1", "Contact_Birthday" }.Select(f => contacts.Rows[0][f]));
            // cm2 keeps its own name and first phone; only its empty second phone takes the cell
            // phone.
            Assert.Equal(new object[] { "Bob Jones", "555-9999", "555-7777", "" },
                new[] { "Primary_Contact", "Phone_1", "Phone_2", "Phone_3" }.Select(f => contacts.Rows[1][f]));

            // Each extra person becomes a note with this subject, tied to cm1's ID and key.
            DataTable notes = Read("SELECT * FROM Contact_Notes WHERE Contact_Subject = 'Additional Contact' ORDER BY Person_Name");
            // Ordered by person name, p2's note comes first; the two are numbered 1 and 2.
            Assert.Equal(new[] { "Carl Smith|7|cm1|1", "Dana Smith|7|cm1|2" },
                notes.Rows.Cast<DataRow>().Select(r => r["Person_Name"] + "|" + r["Contacts_ID"] + "|" + r["Contacts_KeyID"] + "|" + r["Contact_Notes_ID"]));
            // One "Label: value" line per non-empty field; empty fields leave no line, and the
            // date uses the current culture's short format.
            Assert.Equal("Work Phone: 555-4444\r\nJob Title: Buyer\r\nWork Email: carl@acme.test\r\nDate of Birth: " + new DateTime(1980, 2, 3).ToShortDateString() +
                "\r\nHome Address: 3 Oak St\r\nOriginal Notes: likes golf\r\n", notes.Rows[0]["Notes"]);
            Assert.Equal("Cell Phone: 555-5555\r\n", notes.Rows[1]["Notes"]);
            Assert.Equal(4, Count("Contact_Notes"));
        }

        [Fact]
        public void FailingTableAsksWhetherToContinue()
        {
            // Dropping Label_Design makes the labels step fail.
            string version5 = Version5Database("ALTER TABLE Label_Maker DROP COLUMN Label_Design;");

            // No at Continue? stops the import: settings, done before labels, remain while labels
            // and contacts count 0.
            Assert.Equal(new[] { "Import Version 5 Data?", "Open Database", "Continue?" }, RunImport(DialogResult.Yes, version5, DialogResult.No));
            Assert.Equal(2, Count("System_Settings"));
            Assert.Equal(0, Count("System_Labels") + Count("Contacts"));
            Assert.Contains("Label_Design", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorLog.txt")));

            // Yes goes on past the failed labels step, so contacts arrive while labels stay at 0.
            Assert.Equal(new[] { "Import Version 5 Data?", "Open Database", "Continue?", "Import Complete" }, RunImport(DialogResult.Yes, version5, DialogResult.Yes));
            Assert.Equal(0, Count("System_Labels"));
            Assert.Equal(2, Count("Contacts"));
        }

        [Fact]
        public void RowThatFailsToSaveIsSkippedWithoutTheQuestion()
        {
            // A current System_Notes table that lacks the note fields refuses every sticky note.
            Execute(mData._connString, "CREATE TABLE System_Notes (KeyID VARCHAR);");

            // The one-column table survives CREATE TABLE IF NOT EXISTS, so each note insert fails
            // and is logged; a failed row draws no Continue? question.
            Assert.Equal(new[] { "Import Version 5 Data?", "Open Database", "Import Complete" }, RunImport(DialogResult.Yes, Version5Database()));
            Assert.Equal(0, Count("System_Notes"));
            Assert.Equal(2, Count("Contact_Notes"));
        }

        [Fact]
        public void NoAtTheQuestionOrCancelInThePickerImportsNothing()
        {
            string version5 = Version5Database();

            // No at the first question ends the import before the picker.
            Assert.Equal(new[] { "Import Version 5 Data?" }, RunImport(DialogResult.No, version5));
            Assert.Equal(new[] { "Import Version 5 Data?", "Open Database" }, RunImport(DialogResult.Yes, null));
            Assert.Equal(0, Count("System_Settings") + Count("Contacts"));
        }

        [Fact]
        public void ContactNoteSubjectKeepsItsFirst80CharactersAndIsEmptyWhenNull()
        {
            string a80 = new string('a', 80);
            // cn1's description is 100 characters, cn2's exactly 80, and cn3 sets none, so it is
            // NULL.
            RunImport(DialogResult.Yes, Version5Database(
                "UPDATE Contact_Notes SET Activity_Description = '" + a80 + new string('b', 20) + "' WHERE KeyID = 'cn1';" +
                "UPDATE Contact_Notes SET Activity_Description = '" + new string('c', 80) + "' WHERE KeyID = 'cn2';" +
                "INSERT INTO Contact_Notes (KeyID, IsDeleted, Contact_Notes_ID, Contacts_Manager_ID, Contacts_Manager_KeyID) VALUES ('cn3','No','30','7','cm1');"));

            // Sorted by ID as text, cn1 (20), cn2 (blank, numbered on save) and cn3 (30) give the
            // first 80 characters, all 80, and "" for NULL.
            Assert.Equal(new[] { a80, new string('c', 80), "" },
                Column("SELECT Contact_Subject FROM Contact_Notes ORDER BY Contact_Notes_ID"));
        }
    }
}
