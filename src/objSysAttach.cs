/*
 * Defines System_Attachments: five fields, numbered by System_Attachments_ID, Date_Edited a
 * DateTime.
 */
using DataModule;

namespace BaseModule
{
	internal class objSysAttach : objTable
	{
        internal objSysAttach() : base(gBase._tblSysAttach, "System_Attachments_ID|File_Name|File_Path|File_Details|Date_Edited", "VARCHAR|VARCHAR|VARCHAR|VARCHAR|DATETIME")
        {
        }
	}
}
