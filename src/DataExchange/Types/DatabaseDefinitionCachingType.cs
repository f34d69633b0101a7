namespace DataExchange.Types
{
    /// <summary>
    /// How DatabaseDefinitionStorage holds its cached column lists.
    /// </summary>
    public enum DatabaseDefinitionCachingType : byte
    {
        WeakRef = 0,
        StrongRef = 1
    }
}
