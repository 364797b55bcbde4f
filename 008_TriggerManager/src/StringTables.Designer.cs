internal class StringTables
{
    internal static System.Collections.Hashtable primaryTable;
    internal static System.Collections.Hashtable secondaryTable;
}
