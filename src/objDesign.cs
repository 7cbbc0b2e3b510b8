using DataModule;

namespace BaseModule
{
	// Serves System_Labels and System_Notes; the table it is opened for chooses its fields.
	internal class objDesign : objTable
	{
        internal objDesign(string tableName) : base(tableName,
            tableName == gBase._tblSysLabels ? "System_Labels_ID|Source_KeyID|Label_Title|Label_Design" : "System_Notes_ID|Parent_KeyID|ParentIDField|Note_Text",
            "VARCHAR|VARCHAR|VARCHAR|TEXT")
        {
        }
	}
}
