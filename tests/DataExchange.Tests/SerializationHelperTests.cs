/*
 * Tests SerializationHelper's XML form and base64 stream form of an object list, the compressed
 * string wrappers of each, and packets using the custom serialization types. CreateList builds one
 * list of many kinds. It holds escaped and non-Latin text, bytes, dates, decimals, mixed row
 * states and nested collections, plus a null and an int that are dropped. AssertListRestored
 * checks that exact result for every form. Further tests cover the types the stream form writes as
 * text and a hand-built stream whose declared length exceeds its data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Xml;
using DataExchange.Types;
using Xunit;

namespace DataExchange.Tests
{
    public class SerializationHelperTests
    {
        /// <summary>
        /// A fixed DateTime, so that written and read values compare exactly.
        /// </summary>
        private static readonly DateTime When = new DateTime(2024, 2, 29, 13, 45, 10);

        private static List<object> CreateList()
        {
            DataTable table = new DataTable("Rows");
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("Text", typeof(string));
            table.Columns.Add("Bytes", typeof(byte[]));
            table.Columns.Add("When", typeof(DateTime));
            table.Columns.Add("Amount", typeof(decimal));
            // The text values carry characters that XML must escape, and row 1 has a null byte
            // array.
            table.Rows.Add(1, "R&D", new byte[] { 1, 2, 255 }, When, 1.5m);
            table.Rows.Add(2, "a<b", null, When, 2m);
            table.AcceptChanges();
            // Editing row 1 after AcceptChanges makes it Modified. Row 2 is added with a null
            // Text.
            table.Rows[1]["Text"] = "Москва";
            table.Rows.Add(3, null, new byte[] { 0 }, When, 3.25m);

            DataSet dataSet = new DataSet("Set");
            DataTable inner = dataSet.Tables.Add("Inner");
            inner.Columns.Add("Name", typeof(string));
            // The value already contains an entity, which checks that text is escaped once and
            // never decoded.
            inner.Rows.Add("a &amp; b");

            DataTable nested = new DataTable("Nested");
            nested.Columns.Add("id", typeof(int));
            nested.Rows.Add(9);
            StringDictionary strings = new StringDictionary();
            strings.Add("s", "x<y");
            Hashtable dictionary = new Hashtable();
            // A null value under a real key must come back as a present key holding null.
            dictionary["null"] = null;
            dictionary["date"] = When;
            dictionary["bytes"] = new byte[] { 4, 5 };
            // The ArrayList mixes a string, an int, a date and bytes to check that each element
            // keeps its type.
            dictionary["list"] = new ArrayList { "item&", 42, When, new byte[] { 6 } };
            dictionary["table"] = nested;
            dictionary["strings"] = strings;

            // The null and the integer are of no handled kind and are left out.
            return new List<object> { dataSet, null, table, 42, dictionary, "Привет & <b>" };
        }

        private static void AssertListRestored(IList<object> restored)
        {
            // Four items: the null and the int 42 are gone, and the rest keep their order.
            Assert.Equal(4, restored.Count);
            DataSet dataSet = Assert.IsType<DataSet>(restored[0]);
            Assert.Equal("a &amp; b", dataSet.Tables["Inner"].Rows[0]["Name"]);

            DataTable table = Assert.IsType<DataTable>(restored[1]);
            Assert.Equal(new object[] { 1, "R&D", new byte[] { 1, 2, 255 }, When, 1.5m }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { 2, "Москва", DBNull.Value, When, 2m }, table.Rows[1].ItemArray);
            Assert.Equal(DBNull.Value, table.Rows[2]["Text"]);
            // Row 0 was Unchanged in the source but is expected back as Added. The Modified and
            // Added rows keep their states.
            Assert.Equal(new[] { DataRowState.Added, DataRowState.Modified, DataRowState.Added },
                new[] { table.Rows[0].RowState, table.Rows[1].RowState, table.Rows[2].RowState });

            Hashtable dictionary = Assert.IsType<Hashtable>(restored[2]);
            Assert.Equal(6, dictionary.Count);
            Assert.True(dictionary.ContainsKey("null"));
            Assert.Null(dictionary["null"]);
            Assert.Equal(When, Assert.IsType<DateTime>(dictionary["date"]));
            Assert.Equal(new byte[] { 4, 5 }, Assert.IsType<byte[]>(dictionary["bytes"]));
            Assert.Equal(new object[] { "item&", 42, When, new byte[] { 6 } }, Assert.IsType<ArrayList>(dictionary["list"]).ToArray());
            Assert.Equal(9, Assert.IsType<DataTable>(dictionary["table"]).Rows[0]["id"]);
            Assert.Equal("x<y", Assert.IsType<StringDictionary>(dictionary["strings"])["s"]);

            Assert.Equal("Привет & <b>", restored[3]);
        }

        [Fact]
        public void XmlFormRoundTrip()
        {
            string xml = SerializationHelper.WriteToXml(CreateList());
            XmlDocument document = new XmlDocument();
            // The XML passes through the compress and decompress pair before parsing, so that pair
            // is covered too.
            document.LoadXml(SerializationHelper.FromCompressStringXml(SerializationHelper.ToCompressStringXml(xml)));

            AssertListRestored(SerializationHelper.ReadFromXml(document.DocumentElement));
        }

        [Fact]
        public void StreamFormRoundTrip()
        {
            string stream = SerializationHelper.WriteToStream(CreateList());
            // Decompressing must give back the identical string, not merely an equivalent list.
            string restored = SerializationHelper.FromCompressString(SerializationHelper.ToCompressString(stream));

            Assert.Equal(stream, restored);
            AssertListRestored(SerializationHelper.ReadFromStream(restored));
        }

        [Fact]
        public void UnnamedTableAndUnmappedColumnTypesKeepTheirValues()
        {
            Guid id = Guid.NewGuid();
            // A table with no name, whose Guid and float columns are restored differently by the
            // two forms.
            DataTable table = new DataTable();
            table.Columns.Add("Id", typeof(Guid));
            table.Columns.Add("Ratio", typeof(float));
            table.Rows.Add(id, 0.5f);
            List<object> list = new List<object> { table };
            XmlDocument document = new XmlDocument();
            document.LoadXml(SerializationHelper.WriteToXml(list));

            DataTable fromXml = (DataTable)Assert.Single(SerializationHelper.ReadFromXml(document.DocumentElement));
            // The XML form restores the Guid and the float as their own types.
            Assert.Equal(new object[] { id, 0.5f }, fromXml.Rows[0].ItemArray);
            // The binary form has no id for these types and writes them as text.
            DataTable fromStream = (DataTable)Assert.Single(SerializationHelper.ReadFromStream(SerializationHelper.WriteToStream(list)));
            // The stream form gives them back as strings; the float text comes from
            // Convert.ToString under the current culture.
            Assert.Equal(new object[] { id.ToString(), Convert.ToString(0.5f) }, fromStream.Rows[0].ItemArray);
        }

        [Theory]
        [InlineData(2)]
        [InlineData(3)]
        public void PacketDataRoundTripInCustomFormats(int serializationType)
        {
            // The same list, as an array, becomes packet Data under types 2 and 3. The packet
            // formats must give the same restored result as the helper.
            SerializablePacket packet = new SerializablePacket(Guid.NewGuid(), 0, 1, null, CreateList().ToArray());
            packet.SerializationType = serializationType;

            AssertListRestored((object[])DataDescriptionTests.RoundTrip(packet).Data);
        }

        [Fact]
        public void CorruptByteArrayLengthThrowsEndOfStream()
        {
            // The stream declares 1000 bytes at its end but supplies only two, so reading runs
            // past its end.
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(1);
            writer.Write((byte)14);
            writer.Write((byte)16);
            writer.Write(1);
            writer.Write("key");
            writer.Write(false);
            writer.Write((byte)10);
            writer.Write(1000);
            writer.Write(new byte[] { 1, 2 });

            // The bytes are base64-encoded because ReadFromStream takes a string.
            Assert.Throws<EndOfStreamException>(() => SerializationHelper.ReadFromStream(Convert.ToBase64String(stream.ToArray())));
        }
    }
}
