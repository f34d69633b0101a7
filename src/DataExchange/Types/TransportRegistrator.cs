/*
 * Fetches one site's transport registration from the external database by running a SQL template
 * with the registration code as a parameter. It turns the returned row into a name-to-string
 * dictionary. Static helpers read the transport type from such a dictionary and compare two
 * dictionaries.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using DataExchange.Interfaces;

namespace DataExchange.Types
{
    /// <summary>
    /// TransportRegistrator class.
    /// </summary>
    public class TransportRegistrator : DataExchangeServiceProvider, ITransportRegistrator
    {
        /// <summary>
        /// Construct a default instance of TransportRegistrator class.
        /// </summary>
        public TransportRegistrator()
            : base()
        {
        }
        /// <summary>
        /// Construct a parametrized instance of TransportRegistrator class.
        /// </summary>
        /// <param name="selectTemplate">Template for SQL-request for receiving of registration information on transport to the current site</param>
        public TransportRegistrator(string selectTemplate)
            : base()
        {
            // The template must contain {0}, which is replaced by the parameter name and not by
            // the code itself.
            this.selectTemplate = selectTemplate;
        }

        /// <summary>
        /// Get registration information from an external DB on transport to the current site, by registration code.
        /// </summary>
        /// <param name="registrationCode">Registration code.</param>
        /// <returns>Registration information.</returns>
        public IDictionary<string, string> GetRegistrationInfo(string registrationCode)
        {
            IDictionary<string, string> result = null;
            // Without a service, the method returns null and runs no query.
            IDataExchangeService exchangeService = DataExchangeService;
            if (exchangeService != null)
            {
                try
                {
                    using (SqlConnection connExternal = exchangeService.ExternalService.GetSqlConnectionByName(null))
                    {
                        using (SqlCommand cmdExternal = new SqlCommand())
                        {
                            // CommandTimeout is in seconds, so the default allows 600 seconds.
                            cmdExternal.CommandTimeout = SettingsParser.GetAppSetting<int>("DESQLCommandTimeout", 600);
                            cmdExternal.Connection = connExternal;

                            // With the default template, this produces " select * from DESite
                            // where id=@registrationCode ".
                            string sqlCommand = string.Format(selectTemplate, "@registrationCode");
                            // A null code is sent as DBNull.Value so the parameter is still
                            // supplied.
                            cmdExternal.Parameters.AddWithValue("@registrationCode", (object)registrationCode ?? DBNull.Value);

                            cmdExternal.CommandType = CommandType.Text;
                            cmdExternal.CommandText = sqlCommand;
                            DataSet dsExternal = new DataSet();
                            SqlDataAdapter adaExternal = new SqlDataAdapter(cmdExternal);
                            adaExternal.Fill(dsExternal);

                            if (dsExternal.Tables.Count > 0)
                            {
                                // Only exactly one row yields a result. No rows or several rows
                                // leave the result null.
                                if (dsExternal.Tables[0].Rows.Count == 1)
                                {
                                    DataRow rowTransport = dsExternal.Tables[0].Rows[0];
                                    result = GetRegistrationInfo(rowTransport);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is logged with the code, and the method returns null.
                    string message = string.Format("Cannot load server transport information (with registration code [{0}])!", registrationCode);
                    exchangeService.DataExchangeLogger.LogError(this, message, registrationCode);
                    exchangeService.DataExchangeLogger.LogException(this, ex);
                }

            }
            return result;
        }

        #region Helpers
        /// <summary>
        /// Get transport type by registration information.
        /// </summary>
        /// <param name="transportSettings">Transport settings/registration information</param>
        /// <returns>Transport type</returns>
        public static TransportType GetTransportType(IDictionary<string, string> transportSettings)
        {
            // -1 is the "unknown" result. It is returned when there is no service or when the
            // value cannot be read. Any other number is cast without checking that TransportType
            // defines it.
            TransportType result = (TransportType)(-1);

            IDataExchangeService exchangeService = DataExchangeServiceProvider.GlobalDataExchangeService;
            if (exchangeService != null)
            {
                string typeId = null;
                try
                {
                    typeId = transportSettings["TransportTypeID"];
                    result = (TransportType)Convert.ToInt32(typeId);
                }
                catch
                {
                    // typeId is still null when the key was missing or the dictionary was null, so
                    // the warning shows empty brackets.
                    if (typeId == null)
                        typeId = string.Empty;
                    string message = string.Format("Unknown transport type (code [{0}])!", typeId);
                    exchangeService.DataExchangeLogger.LogWarning(typeof(TransportRegistrator), message);
                }
            }
            return result;
        }

        /// <summary>
        /// Сравнить регистрационную информацию об обменном модуле (может использоваться для
        /// определения того, что на стороне сервера относители изменения транспорта этого сайта)
        /// </summary>
        /// <param name="d1">Current transport settings</param>
        /// <param name="d2">New transport settings</param>
        public static bool CompareRegistrationInfo(IDictionary<string, string> d1, IDictionary<string, string> d2)
        {
            // Two nulls are equal, and a single null is unequal. Otherwise the counts must match
            // and every key of d1 must be in d2 with an equal value, which together mean the two
            // key sets are the same. For example, {Port:"80"} against {Port:"8080"} gives false.
            bool result;
            result = ((d1 == null) && (d2 == null));
            if (!result)
            {
                result = ((d1 != null) && (d2 != null) && (d1.Count == d2.Count));
                if (result)
                {
                    foreach (KeyValuePair<string, string> pair in d1)
                    {
                        if (!(d2.ContainsKey(pair.Key) && object.Equals(pair.Value, d2[pair.Key])))
                        {
                            result = false;
                            break;
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Get registration information from DB-row of transport
        /// </summary>
        /// <param name="rowTransport">DB-row of transport</param>
        /// <returns>Registration information from DB-row of transport</returns>
        public IDictionary<string, string> GetRegistrationInfo(DataRow rowTransport)
        {
            // Only these columns are copied. Missing columns and DB nulls are left out, so the
            // dictionary may hold fewer than seven entries, and CompareRegistrationInfo then
            // counts a missing entry as a difference.
            string[] names =
          {
                "Server", 
                "Port", 
                "ChannelType",
                "TransportTypeID",
                "SiteCode",
                "DestinationFolder",
                "IncomingFolder"
          };
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string name in names)
                if (rowTransport.Table.Columns.Contains(name) && (!rowTransport.IsNull(name)))
                    result.Add(name, rowTransport[name].ToString());
            return result;
        }

        #endregion

        /// <summary>
        /// The default template used by the parameterless constructor. The registration code takes
        /// the place of id.
        /// </summary>
        private string selectTemplate = " select * from DESite where id={0} "; 
    }

}
