namespace DataExchange.Interfaces
{
    /// <summary>
    /// Remoting uses Server, Port and ChannelType; File uses DestinationFolder and IncomingFolder.
    /// </summary>
    public enum TransportType
    {
        Remoting = 0,
        File = 1
    }
}
