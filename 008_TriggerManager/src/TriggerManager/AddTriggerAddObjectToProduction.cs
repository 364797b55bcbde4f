/*
 * Configures the inherited trigger dialog for the Add Object event. These assignments run after
 * the base constructor, so they replace whatever it set. The name is assigned first because the
 * event ID is looked up from it.
 */
using System.Data.Odbc;

namespace TriggerManager
{
	/// <summary>
	/// The AddTriggerRenameProduction dialog for the Add Object event.
	/// </summary>
	public class AddTriggerAddObjectToProduction : AddTriggerRenameProduction
	{
		public AddTriggerAddObjectToProduction(ObjectTree tsObjectTree, string tsObjectID,
			OdbcConnection tsOdbc, OdbcDataAdapter tsOdbcAdapter, OdbcCommand tsOdbcCommand)
			: base(tsObjectTree, tsObjectID, tsOdbc, tsOdbcAdapter, tsOdbcCommand)
		{
			_sEventName = "Add Object";
			_sEventType = new EventData().GetEventID(_sEventName);
			Text = "Trigger on Add Object Event";
		}
	}
}
