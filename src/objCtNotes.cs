/*
 * Defines Contact_Notes' 14 fields; Contact_Notes_ID is the numbered ID, and Mileage and
 * Time_Spent hold doubles.
 */
using DataModule;

namespace BaseCode6
{
	internal class objCtNotes : objTable
	{
        internal objCtNotes() : base(gApp._tblContactNotes,
            "Contacts_ID|Contact_Date|Communication_Type|Contact_Month|Contact_Year|Person_Name|Customer_Request|" +
            "Contact_Subject|Notes|Mileage|Time_Spent|Contacts_KeyID|DupCheck|Contact_Notes_ID",
            "VARCHAR|DATETIME|VARCHAR|VARCHAR|VARCHAR|VARCHAR|VARCHAR|VARCHAR|TEXT|NUMERIC|NUMERIC|VARCHAR|VARCHAR|VARCHAR")
        {
        }
	}
}
