/*
 * Configures the inherited document trigger dialog for the Check In event. The assignments follow
 * the base constructor, and the name is set before the event ID is looked up from it.
 */
using System.Data.Odbc;

namespace TriggerManager
{
	/// <summary>
	/// The AddTriggerRenameDocument dialog for the Check In event.
	/// </summary>
	public class AddTriggerCheckIn : AddTriggerRenameDocument
	{
		public AddTriggerCheckIn(ObjectTree tsObjectTree, string tsObjectID,
			OdbcConnection tsOdbc, OdbcDataAdapter tsOdbcAdapter, OdbcCommand tsOdbcCommand)
			: base(tsObjectTree, tsObjectID, tsOdbc, tsOdbcAdapter, tsOdbcCommand)
		{
			_sEventName = "Check In";
			_sEventType = new EventData().GetEventID(_sEventName);
			Text = "Trigger on Check In Event";
		}
	}
}
