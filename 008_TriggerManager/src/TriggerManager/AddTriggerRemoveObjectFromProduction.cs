/*
 * Configures the inherited trigger dialog for the Remove Object event. These assignments run after
 * the base constructor, so they replace whatever it set. The event ID is looked up from the name
 * assigned just before it.
 */
using System.Data.Odbc;

namespace TriggerManager
{
	/// <summary>
	/// The AddTriggerRenameProduction dialog for the Remove Object event.
	/// </summary>
	public class AddTriggerRemoveObjectFromProduction : AddTriggerRenameProduction
	{
		public AddTriggerRemoveObjectFromProduction(ObjectTree tsObjectTree, string tsObjectID,
			OdbcConnection tsOdbc, OdbcDataAdapter tsOdbcAdapter, OdbcCommand tsOdbcCommand)
			: base(tsObjectTree, tsObjectID, tsOdbc, tsOdbcAdapter, tsOdbcCommand)
		{
			_sEventName = "Remove Object";
			_sEventType = new EventData().GetEventID(_sEventName);
			Text = "Trigger on Remove Object Event";
		}
	}
}
