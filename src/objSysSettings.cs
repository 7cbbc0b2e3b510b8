/*
 * Defines System_Settings with four fields, numbered by System_Settings_ID; SystemDate holds a
 * DateTime.
 */
using DataModule;

namespace BaseModule
{
	internal class objSysSettings : objTable
	{
        internal objSysSettings() : base(gBase._tblSysSettings, "System_Settings_ID|Setting_Name|Setting_Value|SystemDate", "VARCHAR|VARCHAR|TEXT|DATETIME")
        {
        }
	}
}
