using System;

namespace DataExchange.Interfaces
{
    /// <summary>
    /// One chunk of an object split into Count pieces.
    /// </summary>
    public interface IPacket
    {
        Guid ObjectIdentifier { get; }
        Guid PacketIdentifier { get; }
        int Index { get; set; }
        int Count { get; set; }
        string MergeInfo { get; set; }
        object Data { get; set; }
    }
}
