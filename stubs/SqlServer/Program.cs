// Starts the SQL Server stand-in (see TdsServer.cs): mono SqlServer.exe <port> <data file>
// The data file is a DataSet XML file; each of its tables is served under its own name.
using System;
using System.Data;
using System.Threading;

namespace SqlServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono SqlServer.exe <port> <data file>");
                return 2;
            }
            DataSet database = new DataSet();
            database.ReadXml(args[1]);
            new TdsServer(int.Parse(args[0]), database).Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}", args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
