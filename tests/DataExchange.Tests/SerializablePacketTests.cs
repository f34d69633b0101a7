/*
 * Sends a SerializablePacket through RoundTrip in serialization types 0, 2 and 3. Its Data is an
 * object array mixing a string and a DataTable. Identifiers, position, merge info and array
 * contents must come back, and a packet with null Data must come back with null Data.
 */
using System;
using System.Data;
using DataExchange.Types;
using Xunit;

namespace DataExchange.Tests
{
    public class SerializablePacketTests
    {
        [Theory]
        [InlineData(0)]
        [InlineData(2)]
        [InlineData(3)]
        public void RoundTripKeepsObjectArrayData(int serializationType)
        {
            DataTable table = new DataTable("T");
            table.Columns.Add("id", typeof(int));
            table.Rows.Add(7);
            Guid objectId = Guid.NewGuid();
            // The packet is index 1 of a count of 3, with merge info. Its array holds a string and
            // a one-row table.
            SerializablePacket packet = new SerializablePacket(objectId, 1, 3, "merge", new object[] { "text", table });
            packet.SerializationType = serializationType;

            SerializablePacket copy = DataDescriptionTests.RoundTrip(packet);

            Assert.Equal(objectId, copy.ObjectIdentifier);
            // PacketIdentifier is not passed to the constructor, yet it must survive the trip
            // unchanged.
            Assert.Equal(packet.PacketIdentifier, copy.PacketIdentifier);
            Assert.Equal(1, copy.Index);
            Assert.Equal(3, copy.Count);
            Assert.Equal("merge", copy.MergeInfo);
            object[] data = Assert.IsType<object[]>(copy.Data);
            Assert.Equal("text", data[0]);
            Assert.Equal(7, ((DataTable)data[1]).Rows[0]["id"]);
            Assert.Null(DataDescriptionTests.RoundTrip(new SerializablePacket(objectId, 0, 1, null, null)).Data);
        }
    }
}
