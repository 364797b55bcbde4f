namespace TriggerManager2
{
	/// <summary>
	/// Identifies a stored trigger by its object ID and numbered trigger name.
	/// </summary>
	public class TriggerData
	{
        /// <summary>
        /// Raw Param1 value of the trigger, as set by the list view.
        /// </summary>
        private string _ObjectID;
        /// <summary>
        /// Stored name such as "Trigger3", used as the property path segment.
        /// </summary>
        private string _NumberedTrigger;

		public TriggerData(string tsObjectID, string tsNumberedTrigger)
		{
			_ObjectID = tsObjectID;
            _NumberedTrigger = tsNumberedTrigger;
		}

        public string GetObjectID()
        {
            return(_ObjectID);
        } 

        public string GetNumberedTrigger()
        {
            return(_NumberedTrigger);
        }
	}
}
