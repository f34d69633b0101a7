/*
 * Resolves a connection name against the application's configured connection strings, then opens a
 * SqlConnection on it and hands it to the caller still open.
 */
using System.Configuration;
using System.Data.SqlClient;
using DataExchange.Interfaces;
using DataExchange.Types;

namespace DataExchange.Root.EntryPoint
{
    /// <summary>
    /// Opens connections named in the application's connection strings.
    /// </summary>
    public class ExternalService : IExternalService
    {
        public SqlConnection GetSqlConnectionByName(string connectionName)
        {
            if (string.IsNullOrEmpty(connectionName))
                connectionName = StringConstants.strDefaultConnectionName;
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[connectionName];
            // A name absent from the configuration throws ConfigurationErrorsException naming that
            // connection, rather than returning null.
            if (settings == null)
                throw new ConfigurationErrorsException(string.Format("The connection string '{0}' is missing.", connectionName));
            SqlConnection connection = new SqlConnection(settings.ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
