/*
 * Checks how the global logger treats its listeners, and the TransportRegistrator helpers. Those
 * helpers map a registration dictionary to a transport type, compare two dictionaries and build
 * one from a DataRow. RecordingListener is the shared recording listener: it stores every event
 * handed to it, and its Accept flag lets a test refuse events through ShouldLog. The SQL Server
 * tests reuse it.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using DataExchange.Interfaces;
using DataExchange.Types;
using Xunit;

namespace DataExchange.Tests
{
    public class LoggerAndRegistratorTests
    {
        /// <summary>
        /// Accept drives ShouldLog, so setting it to false shows whether the logger asks ShouldLog
        /// before calling LogEvent.
        /// </summary>
        internal class RecordingListener : BaseLogListener
        {
            public readonly List<ILogData> Events = new List<ILogData>();
            public bool Initialized;
            public bool Accept = true;

            public override void Initialize()
            {
                Initialized = true;
            }

            public override bool ShouldLog(ILogData logData)
            {
                return Accept;
            }

            public override void LogEvent(ILogData logData)
            {
                // Adds are serialized by a lock on the list itself, in case events arrive from
                // more than one thread.
                lock (Events)
                    Events.Add(logData);
            }
        }

        [Fact]
        public void ListenerReceivesUnknownTransportTypeWarning()
        {
            RecordingListener listener = new RecordingListener();
            RecordingListener refusing = new RecordingListener { Accept = false };
            // The listeners are added to the process-wide logger and are not removed here.
            IDataExchangeLogger logger = DataExchangeServiceProvider.GlobalDataExchangeService.DataExchangeLogger;
            logger.AddListener(listener);
            logger.AddListener(refusing);
            Assert.True(listener.Initialized);

            TransportType type = TransportRegistrator.GetTransportType(new Dictionary<string, string> { { "TransportTypeID", "x" } });
            // This error names the listener itself as its source. The single-event check below
            // allows only the warning, so the error must not reach that listener's Events.
            logger.LogError(listener, "from a listener");

            // An unknown TransportTypeID gives -1 and one Warning with TransportRegistrator as
            // Source. The listener whose Accept is false records nothing.
            Assert.Equal((TransportType)(-1), type);
            ILogData warning = Assert.Single(listener.Events);
            Assert.Equal(TraceEventType.Warning, warning.EventType);
            Assert.Equal(typeof(TransportRegistrator), warning.Source);
            Assert.Equal("Unknown transport type (code [x])!", warning.Message);
            Assert.Empty(refusing.Events);
            Assert.Equal(TransportType.File, TransportRegistrator.GetTransportType(new Dictionary<string, string> { { "TransportTypeID", "1" } }));
        }

        [Fact]
        public void CompareRegistrationInfo()
        {
            Dictionary<string, string> a = new Dictionary<string, string> { { "Server", "s" }, { "Port", "1" } };
            Dictionary<string, string> b = new Dictionary<string, string> { { "Port", "1" }, { "Server", "s" } };
            // Two nulls compare equal and key order is ignored. Null against a dictionary, a
            // changed value and a missing key all compare unequal.
            Assert.True(TransportRegistrator.CompareRegistrationInfo(null, null));
            Assert.True(TransportRegistrator.CompareRegistrationInfo(a, b));
            Assert.False(TransportRegistrator.CompareRegistrationInfo(a, null));
            b["Port"] = "2";
            Assert.False(TransportRegistrator.CompareRegistrationInfo(a, b));
            b.Remove("Port");
            Assert.False(TransportRegistrator.CompareRegistrationInfo(a, b));
        }

        [Fact]
        public void RegistrationInfoFromRowSkipsNullAndUnknownColumns()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Server");
            table.Columns.Add("Port", typeof(int));
            table.Columns.Add("IncomingFolder");
            table.Columns.Add("Other");
            // The row has a null value in the known IncomingFolder column and a value in the
            // unrecognized Other column.
            DataRow row = table.Rows.Add("host", 8080, null, "x");

            IDictionary<string, string> info = new TransportRegistrator().GetRegistrationInfo(row);

            // Only Server and Port remain: the null IncomingFolder and the unknown Other column
            // are dropped, and the int 8080 comes back as the string "8080".
            Assert.Equal(new Dictionary<string, string> { { "Server", "host" }, { "Port", "8080" } }, info);
        }
    }
}
