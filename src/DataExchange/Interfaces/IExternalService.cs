using System.Data.SqlClient;

namespace DataExchange.Interfaces
{
    public interface IExternalService
    {
        /// <summary>
        /// Returns an open connection; a null or empty name means the default connection.
        /// </summary>
        SqlConnection GetSqlConnectionByName(string connectionName);
    }
}
