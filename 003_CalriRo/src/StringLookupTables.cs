/*
 * Holds five internal static dictionaries that map strings to integers; none has an initialiser,
 * so each is null until assigned, and any lookup before then throws.
 */
using System.Collections.Generic;

class StringLookupTables
{
    internal static System.Collections.Generic.Dictionary<string, int> Table1;

    internal static System.Collections.Generic.Dictionary<string, int> Table2;

    internal static System.Collections.Generic.Dictionary<string, int> Table3;

    internal static System.Collections.Generic.Dictionary<string, int> Table4;

    internal static System.Collections.Generic.Dictionary<string, int> Table5;
}
