/*
 * Caches the column names of SQL Server tables and views by connection name and lower-cased table
 * name, in one shared instance reached through Current. IsDataTableExists checks the cache first.
 * If the table is not cached, it asks the database whether a dbo table or view of that name exists
 * and, if so, stores an empty column list as a placeholder. GetDataTableColumns relies on that
 * placeholder: it fills an empty list from sp_columns and returns a copy as an array. Dictionary
 * access happens under syncObject but database calls run outside it, so both methods recheck the
 * cache after querying.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DataExchange.Interfaces;

namespace DataExchange.Types
{
    public class DatabaseDefinitionStorage
    {
        private static readonly DatabaseDefinitionStorage storage = new DatabaseDefinitionStorage();
        private readonly object syncObject = new object();
        // 1st string - connection name, 
        // 2nd string - table name
        private Dictionary<string, Dictionary<string, object>> tablesStructure =
            new Dictionary<string, Dictionary<string, object>>();
        // object - either List<string> or WeakReference
        private readonly byte dbDefinitionCacheType = SettingsParser.GetAppSetting("DEDatabaseDefinitionCacheType", (byte)DatabaseDefinitionCachingType.WeakRef);
        /// <summary>
        /// Used as CommandTimeout, which ADO.NET counts in seconds, for both queries; the default
        /// is 600.
        /// </summary>
        private readonly int sqlCommandTimeout = SettingsParser.GetAppSetting("DESQLCommandTimeout", 600);

        public static DatabaseDefinitionStorage Current
        {
            get { return storage; }
        }

        /// <summary>
        /// Returns null when the table is not found, when no global service is available, or when
        /// sp_columns returns no rows; otherwise it returns a new array copied from the cached
        /// list. For example, (null, "Orders") is looked up under key "" and table "orders"; a null
        /// tableName throws at ToLower.
        /// </summary>
        public string[] GetDataTableColumns(string connectionName, string tableName)
        {
            string[] result = null;

            if (connectionName == null)
            {
                connectionName = String.Empty;
            }
            tableName = tableName.ToLower();

            Dictionary<string, object> connectionDictionary = null;
            List<string> columnList = null;
            // The per-connection dictionary is created on first use, so connectionDictionary is
            // non-null after this block.
            lock (syncObject)
            {
                if (tablesStructure.ContainsKey(connectionName))
                {
                    connectionDictionary = tablesStructure[connectionName];
                }
                else
                {
                    connectionDictionary = new Dictionary<string, object>();
                    tablesStructure.Add(connectionName, connectionDictionary);
                }
                columnList = GetColListFromDictionary(connectionDictionary, tableName);
            }
            // A miss means the table has no usable entry yet; IsDataTableExists adds an empty-list
            // placeholder when the database has the table, so the second lookup finds it, while a
            // nonexistent table leaves columnList null.
            if (columnList == null && IsDataTableExists(connectionName, tableName))
            {
                lock (syncObject)
                {
                    columnList = GetColListFromDictionary(connectionDictionary, tableName);
                }
            }

            if (columnList != null)
            {
                List<string> columnListTemp = null;

                // An empty list is a placeholder that has not been filled yet; the schema query
                // runs outside the lock into a temporary list.
                if (columnList.Count <= 0)
                {
                    IDataExchangeService des = DataExchangeServiceProvider.GlobalDataExchangeService;
                    if (des != null)
                    {
                        columnListTemp = new List<string>();

                        string sql = " EXEC sp_columns @table_name = @tableName ";
                        using (SqlConnection conn = des.ExternalService.GetSqlConnectionByName(connectionName))
                        using (SqlCommand cmd = new SqlCommand(sql, conn))
                        {
                            cmd.CommandTimeout = sqlCommandTimeout;
                            cmd.CommandType = CommandType.Text;
                            cmd.Parameters.AddWithValue("@tableName", tableName);

                            using (DataSet dsSchema = new DataSet())
                            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                            {
                                da.Fill(dsSchema);
                                if (dsSchema.Tables.Count > 0)
                                {
                                    for (int i = 0; i < dsSchema.Tables[0].Rows.Count; i++)
                                    {
                                        string columnName = (string) dsSchema.Tables[0].Rows[i]["COLUMN_NAME"];
                                        // Repeated COLUMN_NAME values are kept only once.
                                        if (!columnListTemp.Contains(columnName))
                                        {
                                            columnListTemp.Add(columnName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Count is checked again because another thread may have filled the same list
                // while this one queried; the first filler wins, and later threads return its
                // contents without adding their own.
                lock (syncObject)
                {
                    if (columnList.Count <= 0)
                    {
                        if (columnListTemp != null && columnListTemp.Count > 0)
                        {
                            columnList.AddRange(columnListTemp);
                            result = columnList.ToArray();
                        }
                    }
                    else
                    {
                        result = columnList.ToArray();
                    }                    
                }
            }

            return result;
        }

        /// <summary>
        /// Must be called under syncObject, as both callers do. Returns null when there is no
        /// entry, when the mode is neither WeakRef nor StrongRef, or when WeakRef mode finds an
        /// entry that is not a WeakReference, which is removed so IsDataTableExists can recreate
        /// it.
        /// </summary>
        private List<string> GetColListFromDictionary(Dictionary<string, object> connectionDictionary, string tableName)
        {
            List<string> columnList = null;
            if (connectionDictionary != null && connectionDictionary.ContainsKey(tableName))
            {
                object temp = null;
                if (this.dbDefinitionCacheType == (byte)DatabaseDefinitionCachingType.WeakRef)
                {
                    WeakReference wr = connectionDictionary[tableName] as WeakReference;
                    if (wr != null)
                    {
                        if (wr.IsAlive)
                        {
                            temp = wr.Target;
                        }
                        else
                        {
                            // A collected target is replaced by a new empty list, which
                            // GetDataTableColumns then refills from the database.
                            temp = new List<string>();
                            wr.Target = temp;
                        }
                    }
                    else
                    {
                        connectionDictionary.Remove(tableName);
                    }
                }
                else if (this.dbDefinitionCacheType == (byte)DatabaseDefinitionCachingType.StrongRef)
                {
                    temp = connectionDictionary[tableName];
                }

                if (temp != null)
                {
                    columnList = temp as List<string>;
                }
            }
            return columnList;
        }

        /// <summary>
        /// A negative answer is not cached, so every call for a missing table queries the database
        /// again.
        /// </summary>
        public bool IsDataTableExists(string connectionName, string tableName)
        {
            bool result = false;

            if (connectionName == null)
            {
                connectionName = String.Empty;
            }
            tableName = tableName.ToLower();

            Dictionary<string, object> connectionDictionary = null;
            lock (syncObject)
            {
                if (tablesStructure.ContainsKey(connectionName))
                {
                    connectionDictionary = tablesStructure[connectionName];
                }
                else
                {
                    connectionDictionary = new Dictionary<string, object>();
                    tablesStructure.Add(connectionName, connectionDictionary);
                }
                if (connectionDictionary.ContainsKey(tableName))
                {
                    result = true;
                }
            }
            if (!result)
            {
                IDataExchangeService des = DataExchangeServiceProvider.GlobalDataExchangeService;
                if (des != null)
                {
                    // QUOTENAME brackets the lower-cased name, the check covers only the dbo
                    // schema's user tables and views, and the batch selects 1 or 0 as INT.
                    string sql = " if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].' + QUOTENAME(@tableName)) and (OBJECTPROPERTY(id, N'IsUserTable') = 1 OR OBJECTPROPERTY(id, N'IsView') = 1)) select CAST(1 AS INT) else select CAST(0 AS INT) ";
                    using (SqlConnection conn = des.ExternalService.GetSqlConnectionByName(connectionName))
                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        cmd.CommandTimeout = sqlCommandTimeout;
                        cmd.Parameters.AddWithValue("@tableName", tableName);
                        object temp = cmd.ExecuteScalar();
                        // Only an int equal to 1 counts as found; null, DBNull or any other type
                        // leaves result false.
                        if (temp != null && temp != DBNull.Value && temp is int)
                        {
                            if ((int) temp == 1)
                            {
                                result = true;
                            }
                        }
                    }
                    if (result)
                    {
                        lock (syncObject)
                        {
                            // Another thread may have cached the table during the query, so the
                            // entry is added only if still absent, which keeps any list that is
                            // already filled.
                            if (!connectionDictionary.ContainsKey(tableName))
                            {
                                object temp = null;
                                // With a mode other than WeakRef or StrongRef the stored entry is
                                // null; it still marks the table as existing but never yields a
                                // column list.
                                if (this.dbDefinitionCacheType == (byte)DatabaseDefinitionCachingType.WeakRef)
                                {
                                    temp = new WeakReference(new List<string>());
                                }
                                else if (this.dbDefinitionCacheType == (byte)DatabaseDefinitionCachingType.StrongRef)
                                {
                                    temp = new List<string>();
                                }
                                connectionDictionary.Add(tableName, temp);
                            }
                        }
                    }
                }
            }

            return result;
        }
    }
}
