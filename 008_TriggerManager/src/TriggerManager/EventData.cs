using System;

namespace TriggerManager
{
    /// <summary>
    /// All the arrays are parallel. Entry i of each one describes the event named _EventNames[i],
    /// so adding, removing or reordering an event means changing every array at the same position.
    /// </summary>
    public class EventData
    {
        private String[] _EventNames;
        private String[] _EventID;
        private AddTrigger.ObjectTypes[] _ObjectTypes;
        private String[] _SubtypesToMatch;
        private String[] _ParameterLists;
        private String[][] _Columns;
        private String[] _PossibleTriggerKeys;
        //The events relating to triggers.
        public EventData()
        {
            //The various columns to display for each event.
            //When choosing what columns to display in the dialogue, check what the 
            //selected node is: if it's a document - get permitted events and display columns.
            //Check what event is selected: Get displayed columns.
            String[] PromotionColumns = { "Production", "Ladder", "Step" };
            String[] CheckInColumns = { "File" };
            String[] CheckOutColumns = { "File" };
            String[] AddObjectColumns = { "Production" };
            String[] RemoveObjectColumns = { "Production" };
            String[] CreateDocumentColumns = { "Production" };
            String[] CreateProductionColumns = { "Production" };
            String[] RenameDocumentColumns = { "File" };
            String[] RenameProductionColumns = { "Production" };
            String[] ObliterateDocumentColumns = { "Production" };
            // The order follows _EventNames, as GetColumns picks by index.
            _Columns = new String[][] { PromotionColumns, CheckInColumns, CheckOutColumns, AddObjectColumns, RemoveObjectColumns, CreateDocumentColumns, CreateProductionColumns, RenameDocumentColumns, RenameProductionColumns, ObliterateDocumentColumns };
            _EventNames = new String[]{ "Promotion", "Check In", "Check Out", "Add Object", "Remove Object", "Create Document", "Create Production", "Rename Document", "Rename Production", "Obliterate Document"};
            _EventID = new String[] { "PMCMDR", "DOCUMENTCMDR", "ACQUIRELOCKR", "PRODUCTIONCMDR", "PRODUCTIONCMDR", "DOCUMENTCMDR", "PRODUCTIONCMDR", "DOCUMENTCMDR", "PRODUCTIONCMDR", "DOCUMENTCMDR" };
            _ObjectTypes = new AddTrigger.ObjectTypes[] { AddTrigger.ObjectTypes.ObjectType_Production, AddTrigger.ObjectTypes.ObjectType_File, AddTrigger.ObjectTypes.ObjectType_File, AddTrigger.ObjectTypes.ObjectType_Production, AddTrigger.ObjectTypes.ObjectType_Production,
                AddTrigger.ObjectTypes.ObjectType_Production, AddTrigger.ObjectTypes.ObjectType_Production, AddTrigger.ObjectTypes.ObjectType_File, AddTrigger.ObjectTypes.ObjectType_Production, AddTrigger.ObjectTypes.ObjectType_Production};
            // One entry may hold several values joined by semicolons, as "6;8" for Promotion.
            // _ParameterLists below uses the same form, as "2;3;5".
            _SubtypesToMatch = new String[] { "6;8", "2", "0", "1", "2", "1", "4", "7", "16" , "8"};
            _ParameterLists = new String[] { "2;3;5", "2", "1", "2", "2", "3", "2", "2", "2", "0" };
            _PossibleTriggerKeys = new String[] { "Action", "Action/Custom", "Action/CustomCommandLine", "Action/Type", "Enabled", "MatchParams", "Name", "SubtypeTrigger" };
        }

        //Return all the keys that can be in the trigger file.
        public String[] GetTriggerKeys()
        {
            // This is the stored array itself, so a caller writing into it changes what later
            // calls return.
            return _PossibleTriggerKeys;
        }

        //Just return the number of events.
        public int GetNumEvents()
        {
            return _EventNames.Length;
        }

        //Get the names of all the events.
        public String[] GetEventNames()
        {
            // This is the stored array itself, not a copy.
            return _EventNames;
        }

        //Get the names of all the events that apply to this ObjectType.
        public String[] GetEventNames(AddTrigger.ObjectTypes tObjectType)
        {
            String[] sReturnNames = null;
            for (int i = 0; i < _ObjectTypes.Length; i++)
            {
                // An event matches when its type shares any bit with tObjectType. A combined value
                // collects the events of each type, in the order they appear here.
                if ((_ObjectTypes[i] & tObjectType) > 0)
                {
                    // The result grows by one slot per match, copying the earlier names. With ten
                    // events the cost stays small.
                    if (sReturnNames != null)
                    {
                        int CurrLength = sReturnNames.Length;
                        String[] NewNames = new String[CurrLength + 1];
                        for (int j = 0; j < sReturnNames.Length; j++)
                        {
                            NewNames[j] = sReturnNames[j];
                        }
                        NewNames[CurrLength] = _EventNames[i];
                        sReturnNames = NewNames;
                    }
                    else
                    {
                        sReturnNames = new String[1];
                        sReturnNames[0] = _EventNames[i];
                    }
                }
            }
            // This is null, not an empty array, when no event matches.
            return sReturnNames;
        }

        //Get the trigger event identifier by searching the array of names to find the index of the name.
        public String GetEventID(String tsEventName)
        {
            int i = 0;
            foreach (String EventName in _EventNames)
            {
                // The match is an exact, case-sensitive comparison, and the first event with the
                // name wins. An unknown name gives "".
                if (EventName == tsEventName)
                {
                   return _EventID[i];
                }
                i++;
            }
            return "";
        }

        //Get the subtypes a given event will match from the event name.
        public String GetSubtypesToMatchFromName(String tsEventName)
        {
            int i = 0;
            foreach (String EventName in _EventNames)
            {
                if (EventName == tsEventName)
                {
                    return _SubtypesToMatch[i];
                }
                i++;
            }
            return "";
        }

        //Get the parameters from the event name.
        public String GetParametersFromName(String tsEventName)
        {
            int i = 0;
            foreach (String EventName in _EventNames)
            {
                if (EventName == tsEventName)
                {
                    return _ParameterLists[i];
                }
                i++;
            }
            return "";
        }

        //Get the columns that should be displayed in what context. ObjectType is based on Event.
        //An event not in the list has none.
        public String[] GetColumns(String tsEventName)
        {
            int i = 0;
            foreach (String EventName in _EventNames)
            {
                if (EventName == tsEventName)
                {
                    return _Columns[i];
                }
                i++;
            }
            return new String[0];
        }
    }
}
