/*
 * Runs registration and table-definition lookups against a TDS server stub that serves a DataSet
 * read from database.xml. SqlServerFixture starts the server once for the test class. On Dispose
 * it clears the SqlClient connection pools and then stops the server. Tests reach the fixture's
 * DataSet directly to change what the server returns. The cases cover registration info by site
 * code, logging when the query fails, unknown connection names, and DatabaseDefinitionStorage in
 * both caching types.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using DataExchange.Interfaces;
using DataExchange.Types;
using SqlServer;
using Xunit;

namespace DataExchange.Tests
{
    /// <summary>
    /// Serves stubs/SqlServer/database.xml on the port that Connection_Default names.
    /// </summary>
    public sealed class SqlServerFixture : IDisposable
    {
        private readonly TdsServer server;
        public readonly DataSet Database = new DataSet();

        public SqlServerFixture()
        {
            // database.xml is read from the test output folder, so it must be copied there.
            Database.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "database.xml"));
            // The server is handed this same DataSet, so changes made to Database show up in later
            // queries.
            server = new TdsServer(14333, Database);
            server.Start();
        }

        public void Dispose()
        {
            // Pools are cleared first so that no pooled connection stays open to the stopped
            // server.
            SqlConnection.ClearAllPools();
            server.Stop();
        }
    }

    public class SqlServerTests : IClassFixture<SqlServerFixture>
    {
        private readonly SqlServerFixture fixture;

        public SqlServerTests(SqlServerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void RegistrationInfoOfASite()
        {
            IDictionary<string, string> info = new TransportRegistrator().GetRegistrationInfo("2");

            Assert.Equal(new Dictionary<string, string>
            {
                { "TransportTypeID", "1" },
                { "SiteCode", "SHOP" },
                { "DestinationFolder", "/var/exchange/shop/out" },
                { "IncomingFolder", "/var/exchange/shop/in" }
            }, info);
            Assert.Equal(TransportType.File, TransportRegistrator.GetTransportType(info));
            // An unknown site code gives null rather than throwing.
            Assert.Null(new TransportRegistrator().GetRegistrationInfo("99"));
        }

        [Fact]
        public void MissingTableIsLoggedAndGivesNull()
        {
            LoggerAndRegistratorTests.RecordingListener listener = new LoggerAndRegistratorTests.RecordingListener();
            DataExchangeServiceProvider.GlobalDataExchangeService.DataExchangeLogger.AddListener(listener);

            // The custom query, padded with spaces, names a table the stub does not have. The
            // lookup returns null and logs two events: first a message with the code, then the
            // SqlException.
            Assert.Null(new TransportRegistrator(" select * from Missing where id={0} ").GetRegistrationInfo("1"));

            Assert.Equal(2, listener.Events.Count);
            Assert.Equal("Cannot load server transport information (with registration code [1])!", listener.Events[0].Message);
            SqlException exception = Assert.IsType<SqlException>(listener.Events[1].Exception);
            Assert.Equal(1, exception.Errors.Count);
            Assert.Equal("Invalid object name 'Missing'.", exception.Errors[0].Message);
            // The single error keeps its message and its severity class 16 through the stub.
            Assert.Equal(16, exception.Errors[0].Class);
        }

        [Fact]
        public void UnknownConnectionNameIsAConfigurationError()
        {
            IExternalService external = DataExchangeServiceProvider.GlobalDataExchangeService.ExternalService;

            // An unknown connection name throws ConfigurationErrorsException, and its message
            // names the connection.
            Exception error = Assert.Throws<ConfigurationErrorsException>(() => external.GetSqlConnectionByName("Connection_Unknown"));
            Assert.Contains("Connection_Unknown", error.Message);
        }

        [Theory]
        [InlineData("0")]
        [InlineData("1")]
        public void TableDefinitionsInEitherCachingType(string cachingType)
        {
            DatabaseDefinitionStorage storage;
            // Only construction sits inside the settings block, so the caching type in effect at
            // creation is the one under test.
            using (TestSettings.Set("DEDatabaseDefinitionCacheType", cachingType))
                storage = new DatabaseDefinitionStorage();

            // Table names match regardless of case (DeSite, DESite, desite), and a null or empty
            // first argument gives the same result.
            Assert.True(storage.IsDataTableExists(null, "DeSite"));
            Assert.False(storage.IsDataTableExists(null, "Missing"));
            string[] expected = { "id", "Server", "Port", "ChannelType", "TransportTypeID", "SiteCode", "DestinationFolder", "IncomingFolder" };
            Assert.Equal(expected, storage.GetDataTableColumns(null, "DESite"));
            Assert.Equal(expected, storage.GetDataTableColumns(string.Empty, "desite"));
            Assert.Null(storage.GetDataTableColumns(null, "Missing"));
        }

        [Fact]
        public void ColumnsAskedAgainComeFromTheCache()
        {
            DatabaseDefinitionStorage storage;
            using (TestSettings.Set("DEDatabaseDefinitionCacheType", "1"))
                storage = new DatabaseDefinitionStorage();
            string[] columns = storage.GetDataTableColumns(null, "DETables");
            DataColumnCollection served = fixture.Database.Tables["DETables"].Columns;
            // A column is added to the served table after the first lookup. The caching storage
            // must return its earlier list, while a new default storage sees Extra.
            served.Add("Extra");
            try
            {
                Assert.Equal(columns, storage.GetDataTableColumns(null, "DETables"));
                Assert.Contains("Extra", new DatabaseDefinitionStorage().GetDataTableColumns(null, "DETables"));
            }
            finally
            {
                // The column is removed in finally because every test in the class shares the
                // fixture DataSet.
                served.Remove("Extra");
            }
        }
    }
}
