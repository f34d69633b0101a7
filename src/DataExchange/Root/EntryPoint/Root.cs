namespace DataExchange.Root.EntryPoint
{
    /// <summary>
    /// The entry point of this version of the engine.
    /// </summary>
    public class Root
    {
        private static readonly Root versionRoot = new Root();
        private readonly ServiceProvider serviceProvider = new ServiceProvider();

        public static Root VersionRoot
        {
            get { return versionRoot; }
        }

        public ServiceProvider ServiceProvider
        {
            get { return serviceProvider; }
        }
    }
}
