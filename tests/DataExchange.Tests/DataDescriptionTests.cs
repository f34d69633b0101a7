/*
 * Checks what survives when a DataDescription package is sent through BinaryFormatter in each
 * serialization type, under the encryption and traffic-monitoring settings, and in the package
 * flag helpers and Copy. CreatePackage builds the one fixture shared by all these tests. It holds
 * a Cities table with rows in every row state, so the tests check row states as well as values.
 * Settings are switched with TestSettings.Set inside using blocks, placed around exactly the calls
 * that must see them. The SerializablePacket and SerializationHelper tests reuse RoundTrip.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using DataExchange.Interfaces;
using DataExchange.Types;
using Xunit;

namespace DataExchange.Tests
{
    public class DataDescriptionTests
    {
        /// <summary>
        /// Serializes the value to bytes and reads it back, so the result is a separate object
        /// graph. The cast throws InvalidCastException if the formatter returns another type.
        /// </summary>
        internal static T RoundTrip<T>(T value)
        {
            return (T)Deserialize(Serialize(value));
        }

        private static byte[] Serialize(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                // ToArray copies the written bytes out before the using block disposes the stream.
                return stream.ToArray();
            }
        }

        private static object Deserialize(byte[] bytes)
        {
            // The stream wraps the given array and starts at position zero, so the whole payload
            // is read.
            using (MemoryStream stream = new MemoryStream(bytes))
                return new BinaryFormatter().Deserialize(stream);
        }

        private static DataDescription CreatePackage()
        {
            DataDescription package = new DataDescription();
            DataTable table = package.Data.Tables.Add("Cities");
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add(1, "Berlin");
            table.Rows.Add(2, "Paris");
            table.Rows.Add(4, "Madrid");
            // AcceptChanges marks the three rows Unchanged. The edits after it then give one
            // Modified row (Paris renamed Lyon), one Deleted row (Madrid) and one Added row
            // (Rome).
            table.AcceptChanges();
            table.Rows[1]["Name"] = "Lyon";
            table.Rows[2].Delete();
            table.Rows.Add(3, "Rome");
            // Task info, Properties and Information fill the other sections that every round trip
            // must keep.
            SettingsParser.SetSetting(package.TaskInfo, "Task", "t1");
            package.Properties["key"] = "value";
            package.Information = "info";
            return package;
        }

        /// <summary>
        /// Runs once for each serialization type from 0 to 3. Only the row count and the Traffic
        /// check depend on the type.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void RoundTripKeepsSectionsInEverySerializationType(int serializationType)
        {
            DataDescription package = CreatePackage();
            package.SerializationType = serializationType;

            DataDescription copy = RoundTrip(package);

            Assert.Equal(package.Identifier, copy.Identifier);
            Assert.Equal("t1", SettingsParser.GetSetting(copy.TaskInfo, "Task"));
            Assert.Equal("value", copy.Properties["key"]);
            Assert.Equal("info", copy.Information);
            DataTable table = copy.Data.Tables["Cities"];
            // Row 1 holds the current value Lyon and still reports Modified, so row versions
            // survive in every type.
            Assert.Equal(new object[] { 2, "Lyon" }, table.Rows[1].ItemArray);
            Assert.Equal(DataRowState.Modified, table.Rows[1].RowState);
            // Types 0 and 1 keep the deleted row; types 2 and 3 leave it out.
            Assert.Equal(serializationType < 2 ? 4 : 3, table.Rows.Count);
            // Index 2 is the deleted row only where that row is kept. Otherwise index 2 is already
            // Rome.
            if (serializationType < 2)
                Assert.Equal(DataRowState.Deleted, table.Rows[2].RowState);
            // Rome is the last row in both layouts: index 3 when the deleted row is kept, index 2
            // when it is not.
            DataRow added = table.Rows[table.Rows.Count - 1];
            Assert.Equal(new object[] { 3, "Rome" }, added.ItemArray);
            Assert.Equal(DataRowState.Added, added.RowState);
            // Types 2 and 3 store a positive Traffic value in DataInfo. CreatePackage never sets
            // Traffic, so the equal value on the original package shows that serializing wrote it
            // onto the source object.
            if (serializationType >= 2)
            {
                string traffic = SettingsParser.GetSetting(copy.DataInfo, "Traffic");
                Assert.True(int.Parse(traffic) > 0);
                Assert.Equal(SettingsParser.GetSetting(package.DataInfo, "Traffic"), traffic);
            }
        }

        [Fact]
        public void EncryptedPackageNeedsTheSameKey()
        {
            byte[] bytes;
            // The read outside this block still succeeds and returns Lyon, so these bytes can be
            // read back without the mode setting.
            using (TestSettings.Set("DECustomDataSerializationEncryptionMode", "1"))
            {
                DataDescription package = CreatePackage();
                package.SerializationType = 2;
                bytes = Serialize(package);
            }
            DataDescription copy = (DataDescription)Deserialize(bytes);
            Assert.Equal("Lyon", copy.Data.Tables["Cities"].Rows[1]["Name"]);

            // With a different key in effect, reading the same bytes must fail; any exception type
            // is accepted.
            using (TestSettings.Set("DECustomDataSerializationEncryptionKey", "another key"))
                Assert.ThrowsAny<Exception>(() => Deserialize(bytes));
        }

        [Fact]
        public void GetSizeFollowsTrafficMonitoringMode()
        {
            DataDescription package = CreatePackage();
            package.SerializationType = 3;
            using (TestSettings.Set("DETrafficMonitoringMode", "0"))
                Assert.Equal(0, DataDescription.GetSize(package));
            using (TestSettings.Set("DETrafficMonitoringMode", "1"))
            {
                // In mode 1 a package with no Traffic value gives 0 and a plain DataSet gives a
                // positive size. Once Traffic is 123, GetSize returns 123 as is.
                Assert.Equal(0, DataDescription.GetSize(package));
                Assert.True(DataDescription.GetSize(new DataSet()) > 0);
                SettingsParser.SetSetting(package.DataInfo, "Traffic", "123");
                Assert.Equal(123, DataDescription.GetSize(package));
            }
            using (TestSettings.Set("DETrafficMonitoringMode", "2"))
            {
                // Mode 2 still returns the stored 123 for type 3. After the switch to type 0 the
                // result exceeds 1000, so it is no longer the stored value; the size is the
                // failure message.
                Assert.Equal(123, DataDescription.GetSize(package));
                package.SerializationType = 0;
                long size = DataDescription.GetSize(package);
                Assert.True(size > 1000, size.ToString());
            }
        }

        [Fact]
        public void InitializationAndFullSynchroFlagsAndCopy()
        {
            // The initialization package is recognized but is not full synchro. Null is not an
            // initialization package.
            IDataDescription init = DataDescription.CreateInitializationPackage();
            Assert.True(DataDescription.IsInitializationPackage(init));
            Assert.False(DataDescription.IsFullSynchroPackage(init));
            Assert.False(DataDescription.IsInitializationPackage(null));

            DataDescription package = CreatePackage();
            // Setting FullSynchroFirstTime to 1 in DataInfo is what marks this package as full
            // synchro.
            SettingsParser.SetSetting(package.DataInfo, "FullSynchroFirstTime", "1");
            Assert.True(DataDescription.IsFullSynchroPackage(package));
            Assert.False(DataDescription.IsInitializationPackage(package));

            // Copy gives a new Identifier but keeps CreationTime and Information. Its tables are
            // separate: renaming Berlin to Bonn in the copy leaves the original unchanged.
            IDataDescription copy = package.Copy();
            Assert.NotEqual(package.Identifier, copy.Identifier);
            Assert.Equal(package.CreationTime, copy.CreationTime);
            Assert.Equal("info", copy.Information);
            copy.Data.Tables["Cities"].Rows[0]["Name"] = "Bonn";
            Assert.Equal("Berlin", package.Data.Tables["Cities"].Rows[0]["Name"]);
        }
    }
}
