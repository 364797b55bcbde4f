/// <summary>
/// Holds the column-name-to-index map that Log builds once and then shares.
/// </summary>
internal class LogColumnIndex
{
	internal static System.Collections.Hashtable ColumnIndexMap;
}
