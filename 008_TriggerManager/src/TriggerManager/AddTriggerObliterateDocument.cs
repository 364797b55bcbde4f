/*
 * Configures the inherited trigger dialog for the Obliterate Document event. These assignments run
 * after the base constructor, so they replace whatever it set. The event ID is looked up from the
 * name assigned just before it.
 */
using System.Data.Odbc;

namespace TriggerManager
{
	/// <summary>
	/// The AddTriggerRenameProduction dialog for the Obliterate Document event.
	/// </summary>
	public class AddTriggerObliterateDocument : AddTriggerRenameProduction
	{
		public AddTriggerObliterateDocument(ObjectTree tsObjectTree, string tsObjectID,
			OdbcConnection tsOdbc, OdbcDataAdapter tsOdbcAdapter, OdbcCommand tsOdbcCommand)
			: base(tsObjectTree, tsObjectID, tsOdbc, tsOdbcAdapter, tsOdbcCommand)
		{
			_sEventName = "Obliterate Document";
			_sEventType = new EventData().GetEventID(_sEventName);
			Text = "Trigger on Obliterate Document Event";
		}
	}
}
