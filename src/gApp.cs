/*
 * Table names for contacts and their notes, used as lookup keys.
 */
namespace BaseCode6
{
	internal static class gApp
	{
        internal const string _tblContacts = "Contacts";
        internal const string _tblContactNotes = "Contact_Notes";
	}
}
