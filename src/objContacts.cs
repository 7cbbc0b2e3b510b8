/*
 * Defines the Contacts table's 24 fields, which follow the system fields and pair by position with
 * the type list. Contacts_ID is the field SaveDataRow numbers when a new row's ID is blank.
 */
using DataModule;

namespace BaseCode6
{
	internal class objContacts : objTable
	{
        internal objContacts() : base(gApp._tblContacts,
            "Contacts_ID|Create_Date|Company_Name|Primary_Contact|Street_Address|City_Name|State_Name|Zip_Code|Full_Address|" +
            "Phone_1|Phone_2|Phone_3|Image_1|Contact_Birthday|Contact_Next_Birthday|Contact_Age|Contact_Links|Sales_Tax_Exempt|" +
            "Sales_Tax_No|Alternate_Billing_Address|Alternate_Billing_ID|Alternate_Billing_KeyID|Copy_Tag|Notes",
            "VARCHAR|DATETIME|VARCHAR|VARCHAR|VARCHAR|VARCHAR|VARCHAR|VARCHAR|TEXT|" +
            "VARCHAR|VARCHAR|VARCHAR|VARCHAR|DATETIME|DATETIME|NUMERIC|NUMERIC|VARCHAR|" +
            "VARCHAR|TEXT|VARCHAR|VARCHAR|VARCHAR|TEXT")
        {
        }
	}
}
