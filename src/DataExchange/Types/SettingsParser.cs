using System;
using System.Configuration;
using System.Data;
using System.Globalization;

namespace DataExchange.Types
{
    /// <summary>
    /// Reads application settings, and keeps name/value settings in a section's "Settings" table.
    /// </summary>
    public static class SettingsParser
    {
        private const string SettingsTableName = "Settings";
        private const string NameColumnName = "Name";
        private const string ValueColumnName = "Value";

        /// <summary>
        /// A missing or empty setting gives the default; any other value is converted with the
        /// invariant culture.
        /// </summary>
        public static T GetAppSetting<T>(string name, T defaultValue)
        {
            string value = ConfigurationManager.AppSettings[name];
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns null when the section holds no such setting.
        /// </summary>
        public static string GetSetting(DataSet section, string name)
        {
            DataRow row = FindSettingRow(section, name);
            return (row == null || row.IsNull(ValueColumnName)) ? null : (string)row[ValueColumnName];
        }

        public static void SetSetting(DataSet section, string name, string value)
        {
            DataTable table = section.Tables[SettingsTableName];
            if (table == null)
            {
                table = section.Tables.Add(SettingsTableName);
                table.Columns.Add(NameColumnName, typeof(string));
                table.Columns.Add(ValueColumnName, typeof(string));
            }
            DataRow row = FindSettingRow(section, name);
            if (row == null)
                table.Rows.Add(name, value);
            else
                row[ValueColumnName] = value;
        }

        private static DataRow FindSettingRow(DataSet section, string name)
        {
            DataTable table = section.Tables[SettingsTableName];
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState != DataRowState.Deleted && (row[NameColumnName] as string) == name)
                        return row;
                }
            }
            return null;
        }
    }
}
