namespace ZenviNia
{
    /// <summary>
    /// Stands for the strings the program keeps hidden: each id gives its placeholder "#id".
    /// </summary>
    static class StringTable
    {
        internal static string Get(int id) { return "#" + id; }
    }
}
