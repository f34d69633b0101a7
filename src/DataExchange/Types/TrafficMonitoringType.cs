namespace DataExchange.Types
{
    /// <summary>
    /// DataSerializationRequired measures packages with no recorded traffic by serializing them.
    /// </summary>
    public enum TrafficMonitoringType
    {
        Disabled = 0,
        Enabled = 1,
        DataSerializationRequired = 2
    }
}
