/*
 * Builds a package holding a three-row Sites table, round-trips it through BinaryFormatter in a
 * memory stream, and prints the copy's rows and its Traffic setting. Given a command-line
 * argument, it also looks that code up through TransportRegistrator. It then prints each key/value
 * pair and the transport type derived from them, and stops early when the lookup gives null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using DataExchange.Types;

namespace Example
{
    /// <summary>
    /// Writes a package in the custom compressed format (2), reads it back and prints its rows.
    /// Given a registration code, also prints that site's registration info from
    /// Connection_Default and its transport type.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            DataDescription package = new DataDescription();
            DataTable table = package.Data.Tables.Add("Sites");
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add(1, "Central office");
            table.Rows.Add(2, "Warehouse");
            table.Rows.Add(3, "Shop");
            package.SerializationType = 2;

            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, package);
            // Serialize leaves the position at the end of the stream; rewinding lets Deserialize
            // read the package from its first byte.
            stream.Position = 0;
            DataDescription copy = (DataDescription)formatter.Deserialize(stream);

            foreach (DataRow row in copy.Data.Tables["Sites"].Rows)
                Console.WriteLine("{0}: {1}", row["id"], row["Name"]);
            // GetSetting gives null when DataInfo has no Settings table or no Traffic row, and
            // WriteLine prints that null as an empty string.
            Console.WriteLine("Traffic: {0}", SettingsParser.GetSetting(copy.DataInfo, "Traffic"));

            if (args.Length > 0)
            {
                IDictionary<string, string> info = new TransportRegistrator().GetRegistrationInfo(args[0]);
                if (info == null)
                {
                    Console.WriteLine("No site is registered with code {0}.", args[0]);
                    return;
                }
                foreach (KeyValuePair<string, string> pair in info)
                    Console.WriteLine("{0} = {1}", pair.Key, pair.Value);
                Console.WriteLine("Transport type: {0}", TransportRegistrator.GetTransportType(info));
            }
        }
    }
}
