/*
 * Keeps at most one table object per table name and builds the matching subclass the first time a
 * name is asked for. Building one runs the objTable constructor, which creates the table in the
 * current database when it is missing, so the first reference to a name also prepares its table.
 * Closing drops only the cached object; the next reference builds and re-checks it.
 */
using System.Collections.Generic;
using BaseCode6;
using DataModule;

namespace BaseModule
{
	internal static class gBase
	{
        internal const string _tblSysSettings = "System_Settings";
        internal const string _tblSysLabels = "System_Labels";
        internal const string _tblSysAttach = "System_Attachments";
        internal const string _tblSysNotes = "System_Notes";

        // The open table objects, by table name.
        private static Dictionary<string, objTable> _openObjects = new Dictionary<string, objTable>();

        // Returns the open object of the table (isOpen true), or opens, registers and returns a new one.
        internal static objTable ReferenceToTableObject(ref bool isOpen, string tableName)
        {
            // On a miss TryGetValue sets tableObject to null, so a name that no case below matches
            // returns null and is never registered.
            isOpen = _openObjects.TryGetValue(tableName, out objTable tableObject);
            if (isOpen)
                return tableObject;
            switch (tableName)
            {
                case _tblSysSettings:
                    tableObject = new objSysSettings();
                    break;
                // Both names share objDesign, but each gets its own object under its own name,
                // with the fields that name selects.
                case _tblSysLabels:
                case _tblSysNotes:
                    tableObject = new objDesign(tableName);
                    break;
                case _tblSysAttach:
                    tableObject = new objSysAttach();
                    break;
                case gApp._tblContacts:
                    tableObject = new objContacts();
                    break;
                case gApp._tblContactNotes:
                    tableObject = new objCtNotes();
                    break;
            }

            if (tableObject is not null)
                _openObjects.Add(tableName, tableObject);
            return tableObject;
        }

        internal static void CloseAppObject(string tableName)
        {
            _openObjects.Remove(tableName);
        }
	}
}
