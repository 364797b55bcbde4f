using System.Data.Odbc;

namespace TriggerManager
{
	/// <summary>
	/// The AddTriggerRenameDocument dialog for the Check Out event.
	/// </summary>
	public class AddTriggerCheckOut : AddTriggerRenameDocument
	{
		public AddTriggerCheckOut(ObjectTree tsObjectTree, string tsObjectID,
			OdbcConnection tsOdbc, OdbcDataAdapter tsOdbcAdapter, OdbcCommand tsOdbcCommand)
			: base(tsObjectTree, tsObjectID, tsOdbc, tsOdbcAdapter, tsOdbcCommand)
		{
			_sEventName = "Check Out";
			_sEventType = new EventData().GetEventID(_sEventName);
			// Lock commands match every subtype.
			_sMatchSubtype = "0";
			Text = "Trigger on Check Out Event";
		}
	}
}
