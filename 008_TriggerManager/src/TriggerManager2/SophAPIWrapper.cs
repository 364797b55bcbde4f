/*
 * Reads configuration through a native property-manager library and looks up groups, ladder steps,
 * documents and productions over ODBC. It also describes trigger events and writes them into an
 * events.xml file that sits beside the assembly. Trigger keeps nine event types in parallel static
 * arrays, and one index selects the event's name, command, match subtypes, parameter list and
 * columns. The caller calls init before WriteNewTrigger so that EventName and EventCommand are
 * set. GetLastNumberedTrigger supplies a free slot number for a command. In
 * PropertyManagerInterface, openConnection must run before any lookup that uses the shared
 * connection; getGroups opens its own.
 */
using System;
using System.Runtime.InteropServices;
using System.Data.Odbc;
using System.Data;
using System.Reflection;
using System.Windows.Forms;

namespace TriggerManager2
{
	/// <summary>
	/// Wraps the exported property functions and holds one ODBC connection, opened by
	/// openConnection, that all lookups except getGroups share.
	/// </summary>
	public class PropertyManagerInterface
	{
		/// <summary>
		/// Null until openConnection runs; closeConnection dereferences it, so it must not be
		/// called before a connection was opened.
		/// </summary>
		OdbcConnection odbc;

		OdbcCommand command;

		[DllImport("Languages\\SVEng.DLL")]
		public static extern int LoadString(string sControlName, string sId, ref string sValue);

		/// <summary>
		/// EntryPoint "#107" binds the export by ordinal rather than by name, and the same applies
		/// to the three imports below.
		/// </summary>
		[DllImport("CSPM.DLL", EntryPoint = "#107")]
		public static extern char PMInitialize(string tsPassword);

		[DllImport("CSPM.DLL", EntryPoint = "#108")]
		public static extern bool PMSetProperty(string tsType, string tsPropertyPath, string tsPropertyValue, bool tbEncrypt);

		[DllImport("CSPM.DLL", EntryPoint = "#109")]
		public static extern bool PMGetProperty(string tsType, string tsPropertyPath, ref string tsPropertyValue, bool tbDecrypt);

		[DllImport("CSPM.DLL", EntryPoint = "#110")]
		public static extern bool PMDeleteProperty(string tsType, string tsPropertyPath, bool tbOnlyIfEmpty);

		public PropertyManagerInterface() 
		{
			
		}

		public void openConnection() 
		{
			// The DSN name comes from the GLOBAL property, and "pelleVioDS" is used when that
			// property is unset or the native call throws.
			string dsnStr = "DSN=" + this.GetProperty("GlobalProperties/DatabaseParameters/DSN","pelleVioDS");
			odbc = new OdbcConnection(dsnStr);
			odbc.Open();
			command = new OdbcCommand();
			command.Connection = odbc;
		}
		
		public void closeConnection() 
		{
			// Closes only a connection that is not already closed, and an
			// InvalidOperationException from Close is swallowed.
			if (this.odbc.State != ConnectionState.Closed)
			{
				try
				{   
					odbc.Close();
				}
				catch (InvalidOperationException) 
				{
                    
				}
			}
		}

		/// <summary>
		/// Opens and closes a private connection, independent of openConnection, and the finally
		/// block closes it even when the query or a cast fails.
		/// </summary>
		public string [] getGroups()
		{
			string dsn = "DSN=" + this.GetProperty("GlobalProperties/DatabaseParameters/DSN","pelleVioDS");
			OdbcConnection conn = new OdbcConnection(dsn);
			conn.Open();
			try
			{
				OdbcDataAdapter da = new OdbcDataAdapter("select * from groups", conn);
				DataSet dataset = new DataSet();
				da.Fill(dataset,"Groups");
				string [] groups = new string[dataset.Tables[0].Rows.Count];
				for(int ii = 0; ii < groups.Length;ii++)
				{
					// The (string) cast throws InvalidCastException when a GroupName is DBNull.
					groups[ii] = (string)dataset.Tables[0].Rows[ii]["GroupName"];
				}
				return groups;
			}
			finally
			{
				conn.Close();
			}
		
		}
		public string [] getSteps(string ladderName)
		{
			// ODBC binds "?" markers by position, so the parameter names are ignored and the
			// AddWithValue order must match the marker order. A null ladder is sent as an empty
			// string, and the ORDER BY makes each array position follow the Step column.
			OdbcDataAdapter da = new OdbcDataAdapter("SELECT StepName FROM PromotionLadders WHERE LadderName=? ORDER BY Step", odbc);
			da.SelectCommand.Parameters.AddWithValue("@LadderName", ladderName ?? "");
			DataSet ds = new DataSet ();
			da.Fill(ds, "Steps");
			string[] steps = new string[ds.Tables["Steps"].Rows.Count];
			for (int iii=0; iii<steps.Length; iii++)
				steps[iii] = (string) ds.Tables["Steps"].Rows[iii]["StepName"];
			return steps;
		
		}

		public string getStepNameFromLadderAndStep(string ladder, string step)
		{
			DataSet ds = new DataSet();
			
			// The two parameters are added in the same order as the markers, LadderName and then
			// Step.
			OdbcDataAdapter da = new OdbcDataAdapter("SELECT StepName FROM PromotionLadders WHERE LadderName=? AND Step=?", odbc);
			da.SelectCommand.Parameters.AddWithValue("@LadderName", ladder ?? "");
			da.SelectCommand.Parameters.AddWithValue("@Step", step ?? "");
			da.Fill(ds, "StepNames");
			// Rows[0] throws when no row matches the ladder and step.
			return (string)ds.Tables["StepNames"].Rows[0]["StepName"];
		}

		public string getDocNameFromDocID(string docID)
		{
			// After trimming, "*" is the wildcard and returns "All" without a query. A null docID
			// throws on Trim.
			if (docID.Trim() == "*") return "All";

			DataSet ds = new DataSet();
			
			// The ORDER BY Version DESC places the name of the highest version first, and only
			// Rows[0] is returned.
			OdbcDataAdapter da = new OdbcDataAdapter("SELECT Name FROM DocumentVersions WHERE ID=? ORDER BY Version DESC", odbc);
			da.SelectCommand.Parameters.AddWithValue("@ID", docID);
			da.Fill(ds, "DocNames");
			return (string)ds.Tables["DocNames"].Rows[0]["Name"];
		}

		public string getNameFromProdID(string prodID)
		{
			// This is the same "*" wildcard as for documents, and Rows[0] below throws when no
			// production has this ID.
			if (prodID.Trim() == "*") return "All";

			DataSet ds = new DataSet();
			OdbcDataAdapter da = new OdbcDataAdapter("SELECT Name FROM Productions WHERE ProdID=?", odbc);
			da.SelectCommand.Parameters.AddWithValue("@ProdID", prodID);
			da.Fill(ds, "ProdNames");
			return (string)ds.Tables["ProdNames"].Rows[0]["Name"];
		}

		public string [] getLadders(string objectID)
		{
			OdbcDataAdapter da;
			
			// This check does not trim, unlike the name lookups. "*" lists every distinct ladder
			// in PromotionLadders, and any other ID lists only the ladders recorded in
			// ProductionState for that production.
			if (objectID == "*")
			{
				da = new OdbcDataAdapter("SELECT DISTINCT LadderName FROM PromotionLadders", odbc);
			}
			else
			{
				da = new OdbcDataAdapter("SELECT DISTINCT LadderName FROM ProductionState WHERE ProdID=?", odbc);
				da.SelectCommand.Parameters.AddWithValue("@ProdID", objectID ?? "");
			}
			DataSet ds = new DataSet ();
			da.Fill(ds, "Ladders");
			string[] ladders = new string[ds.Tables["Ladders"].Rows.Count];
			for (int iii=0; iii<ladders.Length; iii++)
				ladders[iii] = (string) ds.Tables["Ladders"].Rows[iii]["LadderName"];
			return ladders;
		
		}

		/// <summary>
		/// The arguments pass straight through as tsType, tsPropertyPath, tsPropertyValue and
		/// tbEncrypt, whatever their names here. The bool result is discarded.
		/// </summary>
		public void SetProperty(string path, string property, string matchSubtype, bool decrypt)
		{
			PMSetProperty(path, property, matchSubtype, decrypt);
		}

		/// <summary>
		/// Reads the path from the "GLOBAL" property type into a buffer of 256 NUL characters. A
		/// null result or a leading NUL counts as unset and yields defaultValue, and so does any
		/// exception, including a failure to load the DLL.
		/// </summary>
		public string GetProperty(string path, string defaultValue, bool decrypt)
		{
			try
			{
				string value = new string('\0', 256);
				PMGetProperty("GLOBAL",path, ref value, decrypt);
				if (value == null || value[0] == '\0') return defaultValue;
				return value;
			}
			catch
			{
				return defaultValue;
			}
		}
		/// <summary>
		/// Here path is the property type (a file path for events.xml) and property is the key.
		/// Both branches return whatever value holds after the call, and on an exception the value
		/// comes back as passed in.
		/// </summary>
		public string GetProperty(string path, string property, ref string value, bool decrypt)
		{
			try
			{
				PMGetProperty(path, property, ref value, decrypt);
				if (value == null || value[0] == '\0') return value;
				return value;
			}
			catch
			{
				return value;
			}
		}
		/// <summary>
		/// Shortcut that reads a GLOBAL property without decryption.
		/// </summary>
		public string GetProperty(string tsPath, string tsDefaultValue)
		{
			return GetProperty(tsPath, tsDefaultValue, false);
		}
		/// <summary>
		/// The third argument is passed as tbOnlyIfEmpty, whatever its name here.
		/// </summary>
		public void DeleteProperty(string path, string property, bool decrypt)
		{
			PMDeleteProperty(path, property, decrypt);
		}
	}

	public class User32 
	{
		/// <summary>
		/// Win32 DestroyIcon frees an icon handle and returns nonzero on success.
		/// </summary>
		[DllImport("User32.dll")] 
		public static extern int DestroyIcon(IntPtr hIcon); 
	}

	/// <summary>
	/// Class to encapsulate the parameters and actions of a trigger.
	/// </summary>
	public class Trigger
	{
		#region Constants
		/// <summary>
		/// Counts the production events at the front of the combined tables. File event types are
		/// offset by this count, so file type 1 maps to index 8.
		/// </summary>
		private const int NUM_PRODUCTION_EVENT_TYPES = 7;

		#endregion

		#region Enums

		public enum ObjectTypes
		{
			/// <summary>
			/// init throws for this value.
			/// </summary>
			OBJECTTYPE_UKNOWN = -1,
			OBJECTTYPE_PRODUCTION = 0,
			OBJECTTYPE_FILE = 1
		}

		#endregion

		#region Member Variables

		/// <summary>
		/// Static, so every Trigger shares one instance. Each constructor and each
		/// GetLastNumberedTrigger call replaces it, and only property calls go through it, so no
		/// ODBC connection is needed.
		/// </summary>
		static private PropertyManagerInterface pm;

		private string					action;
		private string					actionName;
		private string					actionParams;
		private bool					applyToAll;
		private string					eventCommand;
		private string					eventDescription;
		private string					eventName;
		/// <summary>
		/// Position in the parallel static tables, set by init.
		/// </summary>
		private int						index;
		private string					objectID;
		private string					objectName;
		private string					promotionLadderName;
		private string					promotionStepName;
		/// <summary>
		/// Zero-based, and WriteNewTrigger stores it plus one as Param3.
		/// </summary>
		private int						promotionStepIndex;
		
		private bool okToWrite;

		#endregion

		#region Static Data

		/// <summary>
		/// The nine entries are parallel with eventCommands, columns, subtypesToMatch and
		/// parameterLists. The first seven match productionEventNames and the last two match
		/// fileEventNames, so reordering one array without the others breaks every lookup by index
		/// or name.
		/// </summary>
		static private string[] eventNames = new string[] {
			"Promote", "Add Object", "Remove Object", "Create Document", "Create Production",
			"Rename", "Obliterate Document", "Check In", "Check Out" };

		static private string[] productionEventNames = new string[] {
			"Promote", "Add Object", "Remove Object", "Create Document", "Create Production",
			"Rename", "Obliterate Document" };

		/// <summary>
		/// Parallel with productionEventNames.
		/// </summary>
		static private string[] productionTriggerDescriptions = new string[] {
			"Promotion", "Object Added to Production", "Object Removed from Production", "Document Created",
			"Production Created", "Object Renamed", "Document Obliterated" };

		/// <summary>
		/// Several events share a command; for example, four use PRODUCTIONCMDR. Triggers are
		/// stored under their command in events.xml, so slot numbers are counted per command, not
		/// per event.
		/// </summary>
		static private string[] eventCommands = new string[] {
			"PMCMDR", "PRODUCTIONCMDR", "PRODUCTIONCMDR", "DOCUMENTCMDR", "PRODUCTIONCMDR",
			"PRODUCTIONCMDR", "DOCUMENTCMDR", "DOCUMENTCMDR", "ACQUIRELOCKR" };

		static private string[] saPromotionColumns = new string[] { "Production", "Ladder", "Step" };
		static private string[] saCheckInColumns = new string[] { "File" };
		static private string[] saCheckOutColumns = new string[] { "File" };
		static private string[] saAddObjectColumns = new string[] { "Production" };
		static private string[] saRemoveObjectColumns = new string[] { "Production" };
		static private string[] saCreateDocumentColumns = new string[] { "Production" };
		static private string[] saCreateProductionColumns = new string[] { "Production" };
		static private string[] saRenameProductionColumns = new string[] { "Production" };
		static private string[] saObliterateDocumentColumns = new string[] { "Production" };

		/// <summary>
		/// Ordered to follow eventNames, not the declaration order above, which is why the check-in
		/// and check-out arrays come last.
		/// </summary>
		static private string[][] columns = new string[][] {
			saPromotionColumns, saAddObjectColumns, saRemoveObjectColumns, saCreateDocumentColumns,
			saCreateProductionColumns, saRenameProductionColumns, saObliterateDocumentColumns,
			saCheckInColumns, saCheckOutColumns };

		/// <summary>
		/// Written as SubtypeTrigger. Promote's entry holds two values separated by a semicolon.
		/// </summary>
		static private string[] subtypesToMatch = new string[] {
			"6;8", "1", "2", "1", "4", "16", "8", "2", "0" };

		/// <summary>
		/// Written as MatchParams; for example, Promote writes "2;3;5".
		/// </summary>
		static private string[] parameterLists = new string[] {
			"2;3;5", "2", "2", "3", "2", "2", "2", "2", "1" };

		static private string[] fileEventNames = new string[] { "Check In", "Check Out" };

		/// <summary>
		/// Key names relative to a TriggerN node, matching what WriteNewTrigger writes.
		/// </summary>
		static private string[] possibleTriggerKeys = new string[] {
			"Action", "Action/Custom", "Action/CustomCommandLine", "Action/Type",
			"Enabled", "MatchParams", "Name", "SubtypeTrigger" };

		/// <summary>
		/// Parallel with fileEventNames.
		/// </summary>
		static private string[] fileTriggerDescriptions = new string[] { "Document Checked In", "Document Checked Out" };

		#endregion

		#region Properties
		public bool OK
		{
			get
			{
				return okToWrite;
			}

			set
			{
				okToWrite = value;
			}
		}
		public string PromotionStep
		{
			get
			{
				return promotionStepName;
			}

			set
			{
				promotionStepName = value;
			}
		}

		public string PromotionLadder
		{
			get
			{
				return promotionLadderName;
			}

			set
			{
				promotionLadderName = value;
			}
		}

		public int PromotionStepIndex
		{
			get
			{
				return promotionStepIndex;
			}

			set
			{
				promotionStepIndex = value;
			}
		}
		public string EventCommand
		{
			get
			{
				return eventCommand;
			}

			set
			{
				eventCommand = value;
			}
		}

		public string EventName
		{
			get
			{
				return eventName;
			}

			set
			{
				eventName = value;
			}
		}

		public string EventDescription
		{
			get
			{
				return eventDescription;
			}

			set
			{
				eventDescription = value;
			}
		}

		public string ObjectID
		{
			get
			{
				return objectID;
			}

			set
			{
				objectID = value;
			}
		}

		public string ObjectName
		{
			get
			{
				return objectName;
			}

			set
			{
				objectName = value;
			}
		}

		public bool ApplyToAll
		{
			get
			{
				return applyToAll;
			}

			set
			{
				applyToAll = value;
			}
		}

		public string Action
		{
			get
			{
				return action;
			}

			set
			{
				action = value;
			}
		}

		public string ActionName
		{
			get
			{
				return actionName;
			}

			set
			{
				actionName = value;
			}
		}

		public string ActionParameters
		{
			get
			{
				return actionParams;
			}

			set
			{
				actionParams = value;
			}
		}

		#endregion


		#region Constructors

		public Trigger()
		{
			// Replaces the shared static instance for all triggers.
			pm = new PropertyManagerInterface();
		}

		#endregion


		#region Methods

		/// <summary>
		/// type is zero-based within its object type's list. For example, (3, PRODUCTION) gives
		/// index 3, "Create Document" and DOCUMENTCMDR. Production types outside 0..6 or file types
		/// outside 0..1 fall outside the tables, and past index 8 they throw
		/// IndexOutOfRangeException.
		/// </summary>
		public void init(int type, ObjectTypes objType)
		{
			if (objType == ObjectTypes.OBJECTTYPE_PRODUCTION)
				index = type;
			else if (objType == ObjectTypes.OBJECTTYPE_FILE)
				index = type + NUM_PRODUCTION_EVENT_TYPES;
			else
				throw new System.ApplicationException("Unknown Trigger ObjectType\nTry rerunning the Trigger Wizard.");
			EventName = eventNames[index];
			EventCommand = eventCommands[index];
		}

		/// <summary>
		/// Needs init first, plus Action, ActionParameters, ObjectID or ApplyToAll, and the
		/// promotion fields for Promote. Writes keys under
		/// Events/byCommand/{command}/Trigger{trigNum} without checking whether each write
		/// succeeded, and always returns 0.
		/// </summary>
		public int WriteNewTrigger(int trigNum)
		{
			string subtypes;
			
			// Create the name/value pair for whether or not this is a wildcard or not.
			if (EventCommand == "ACQUIRELOCKR")
			{
				subtypes = "0";	
			}
			else
			{
				subtypes = "1";
			}
          
			//Set the fields that are required for all actions.
			string key;

			// convert index to a name that can be used with the Props API
			// eg: 0 --> "Trigger0"
			string trigNumberName = String.Format("Trigger{0}", trigNum);

			// Set up the path and key reference for each trigger.
			string path = GetEventsXmlFilePath();
            key = String.Format("Events/byCommand/{0}/MatchSubtype/", EventCommand);
            pm.SetProperty(path, key, subtypes, false);
            key = String.Format("Events/byCommand/{0}/{1}/Enabled", EventCommand, trigNumberName);
			pm.SetProperty(path, key, "1", false);
			key = String.Format("Events/byCommand/{0}/{1}/MatchParams", EventCommand, trigNumberName);
			// MatchParams and SubtypeTrigger come from the tables by event name, and a name not in
			// eventNames writes empty strings.
			pm.SetProperty(path, key, GetParametersFromName(EventName) , false);

			key = String.Format("Events/byCommand/{0}/{1}/SubtypeTrigger", EventCommand, trigNumberName);
			pm.SetProperty(path, key, GetSubtypesToMatchFromName(EventName), false);



			// Create the name/value pairs for which objects can cause the trigger.
			if (ApplyToAll)
			{
				// "*" makes the trigger match any object; otherwise Param1 holds the chosen
				// object's ID.
				key = String.Format ("Events/byCommand/{0}/{1}/Param1", EventCommand, trigNumberName);
				pm.SetProperty (path, key, "*", false);
			}
			else
			{
				key = String.Format ("Events/byCommand/{0}/{1}/Param1", EventCommand, trigNumberName);
				pm.SetProperty (path, key, ObjectID, false);
			}

			//Set the action fields. Right now, no provision is made for non-custom actions
			// so we just write the custom.
			key = String.Format("Events/byCommand/{0}/{1}/Action/Type", EventCommand, trigNumberName);
            				// Type "1" is written for every trigger, and GetLastNumberedTrigger
            				// probes this same key to find used slots.
            				pm.SetProperty(path, key, "1", false);
			key = String.Format("Events/byCommand/{0}/{1}/Action/Custom", EventCommand, trigNumberName);
			pm.SetProperty(path, key, Action, false);

			key = String.Format("Events/byCommand/{0}/{1}/Action/CustomCommandLine", EventCommand, trigNumberName);

			// Also sets the property on the object, so a null ActionParameters stays a single
			// space after this call.
			if(ActionParameters == null)
				ActionParameters = " ";

			pm.SetProperty(path, key, ActionParameters, false);

			//Set the parameter names for the event and possibe the promotion ladder and step.

			string evtName = EventName;

			// Writes parameter names and types by event. Promote adds ladder and step as Param2
			// and Param3, and unknown names write only the common keys.
			switch(evtName)
			{
				case "Promote":
					key = String.Format("Events/byCommand/{0}/{1}/Param1Name",EventCommand, trigNumberName);
					pm.SetProperty(path, key, "Production Name", false);
					key = String.Format("Events/byCommand/{0}/{1}/Param1Type",EventCommand, trigNumberName);
					pm.SetProperty(path, key, "ProdID", false);

					string ladder;
					ladder = PromotionLadder;
					key = String.Format("Events/byCommand/{0}/{1}/Param2",EventCommand, trigNumberName);
					pm.SetProperty(path, key, ladder, false);
					key = String.Format("Events/byCommand/{0}/{1}/Param2Name",EventCommand, trigNumberName);
					pm.SetProperty(path, key, "Ladder Name", false);
					key = String.Format("Events/byCommand/{0}/{1}/Param2Type",EventCommand, trigNumberName);
					pm.SetProperty(path, key, "LadderName", false);

					string stepString;
					stepString = PromotionStep;
					// Param3 is the one-based step position, so index 2 is written as "3"; the
					// step name itself is not written.
					stepString = String.Format("{0}", PromotionStepIndex + 1);
					key = String.Format("Events/byCommand/{0}/{1}/Param3",EventCommand, trigNumberName);
					pm.SetProperty(path, key, stepString, false);
					key = String.Format("Events/byCommand/{0}/{1}/Param3Name",EventCommand, trigNumberName);
					pm.SetProperty(path, key, "Step", false);			
					key = String.Format("Events/byCommand/{0}/{1}/Param3Type",EventCommand, trigNumberName);
					pm.SetProperty(path, key, "StepStage", false);
					break;
				case "Add Object":
				case "Remove Object":
				case "Create Document":
				case "Create Production":
				case "Rename":
				case "Obliterate Document":
					key = String.Format("Events/byCommand/{0}/{1}/Param1Name",EventCommand, trigNumberName);
					pm.SetProperty(path, key, "Production Name", false);
					key = String.Format("Events/byCommand/{0}/{1}/Param1Type",EventCommand, trigNumberName);
					pm.SetProperty(path, key, "ProdID", false);
					break;
				case "Check In":
				case "Check Out":
					key = String.Format("Events/byCommand/{0}/{1}/Param1Name",EventCommand, trigNumberName);
					pm.SetProperty(path, key, "File Name", false);
					key = String.Format("Events/byCommand/{0}/{1}/Param1Type",EventCommand, trigNumberName);
					pm.SetProperty(path, key, "DocID", false);
					break;
				default:
					break;
			}
			return 0;
		}
		#endregion

		/// <summary>
		/// Build the path to the events.xml file, which lies beside this assembly.
		/// </summary>
		/// <returns>The full path to events.xml, 
		///		or "events.xml" if the assembly's directory cannot be determined.</returns>
		static public string GetEventsXmlFilePath()
		{
            // The directory is everything before the last backslash of the first module's full
            // path, so "C:\app\TriggerManager2.dll" gives "C:\app\events.xml".
            Assembly triggerManagerDll = Assembly.GetExecutingAssembly();
			Module[] modules = triggerManagerDll.GetModules();
			Module myModule = modules[0];
			string myName = myModule.FullyQualifiedName;
			int index = myName.LastIndexOf("\\");
			if (index >= 0)
				return myName.Substring(0, index) + "\\events.xml";
			else
				return "events.xml";
		}


		/// <summary>
		/// Traverse the Events.xml file to find the first trigger number not in use.
		/// </summary>
		/// <param name="command">
		///		The command of the event being checked.
		/// </param>
		/// <param name="path">
		///		The path to the Events.xml file.
		/// </param>
		/// <returns></returns>
		static public int  GetLastNumberedTrigger(string command, string path)
		{
			// Replaces the shared static instance, like the constructor does.
			pm = new PropertyManagerInterface();

			string slot;
			bool cont = true;
			// The counter is incremented before the first probe, so Trigger1 is checked first. The
			// loop stops at the first slot whose Action/Type reads null or empty and returns that
			// number. With Trigger1 and Trigger2 set, it probes 1, 2 and 3 and returns 3; with
			// only Trigger1 and Trigger3, it returns 2.
			int lastnumberInUse = 0;

			while (cont)
			{
				lastnumberInUse = lastnumberInUse + 1;
				slot = String.Format("Trigger{0}",lastnumberInUse);
				// Buffer of 256 NUL characters that the native call writes into.
				string  retValue = new string('\0', 256);
				string key = String.Format("Events/byCommand/{0}/{1}/Action/Type", command, slot);
				if (pm.GetProperty(path, key, ref retValue, false)!=null &&retValue.Length >0)
				{
					cont =true;
				}
				else
				{
					cont=false;
				}
			}
		
			return lastnumberInUse;
		}


		static public string [] GetEventNames(ObjectTypes objectType)
		{
			// Any other object type gets all nine event names.
			if (objectType == ObjectTypes.OBJECTTYPE_PRODUCTION)
				return productionEventNames;
			else if (objectType == ObjectTypes.OBJECTTYPE_FILE)
				return fileEventNames;	
			else
				return eventNames;
		}

		static public string[] GetTriggerKeys()
		{
			return possibleTriggerKeys;
		}


		/// <summary>
		/// Return the number of different types of events that can generate a trigger.
		/// </summary>
		/// <returns></returns>
		static public int GetNumEvents()
		{
			// Nine, counting production and file events together.
			return eventNames.Length;
		}


		/// <summary>
		/// Return the names of the different types of events that can generate a trigger.
		/// </summary>
		/// <returns></returns>
		static public string[] GetEventNames()
		{
			return eventNames;
		}


		/// <summary>
		/// Return the subtypes to match based on the name of the event.
		/// </summary>
		/// <param name="eventName">
		///		The name of the event being investigated.
		/// </param>
		/// <returns>
		///		The subtypes to match in the event.
		/// </returns>
		static public string GetSubtypesToMatchFromName(string eventName)
		{
			// Exact, case-sensitive match on the display name; an unknown name gives "".
			for (int i = 0; i < eventNames.Length; i++)
			{
				if (eventNames[i] == eventName)
					return subtypesToMatch[i];
			}

			return "";
		}


		/// <summary>
		/// Return the parameters as defined by the name of the event.
		/// </summary>
		/// <param name="eventName">
		///		The name of the event.
		/// </param>
		/// <returns></returns>
		static public string GetParametersFromName(string eventName)
		{
			for (int i = 0; i < eventNames.Length; i++)
			{
				if (eventNames[i] == eventName)
					return parameterLists[i];
			}

			return "";
		}


		/// <summary>
		/// Return the event ID from the name of the event.
		/// </summary>
		/// <param name="eventName">
		///		The name of the event.
		/// </param>
		/// <returns>The ID of the event.</returns>
		static public string GetEventID(string eventName)
		{
			// Returns the command for the name, so "Check In" gives DOCUMENTCMDR; an unknown name
			// gives "".
			for (int i = 0; i < eventNames.Length; i++)
			{
				if (eventNames[i] == eventName)
					return eventCommands[i];
			}

			return "";
		}


		/// <summary>
		/// Return the string array names of the columns that this object uses in the database.
		/// For example, the promote event uses three column names, Productions, ladders, and Steps.
		/// </summary>
		/// <param name="eventName">
		///		The name of the event being queried.
		/// </param>
		/// <returns>Array of Strings containing the column names.</returns>
		static public string[] GetColumns(string eventName)
		{
			int i;
			for (i = 0; i < eventNames.Length; i++)
			{
				if (eventNames[i] == eventName)
					break;
			}

			// When no name matches, i ends at eventNames.Length, and columns[i] throws
			// IndexOutOfRangeException.
			return columns[i];
		}

		/// <summary>
		/// Return the descriptions of the production triggers.
		/// </summary>
		/// <returns></returns>
		static public string[] getProdTriggerDescriptions()
		{
			return productionTriggerDescriptions;
		}

		static public string[] getFileTriggerDescriptions()
		{
			return fileTriggerDescriptions;
		}
	}


	/// <summary>
	/// Stub class for actions.
	/// </summary>
	public class TriggerAction
	{

		public TriggerAction()
		{
		}

		public string[] getActionList()
		{
			// Returns a new two-entry array on each call.
			return new string[] {"email", "custom"};
		}

	}
}
