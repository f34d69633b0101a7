using System;
using System.Configuration;
using System.Reflection;
using Xunit;

// The static SerializationType setters and the app settings below are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataExchange.Tests
{
    /// <summary>
    /// Rewrites the test assembly's own config file; disposing the result puts the old value back.
    /// </summary>
    internal sealed class TestSettings : IDisposable
    {
        private readonly string name;
        private readonly string oldValue;

        private TestSettings(string name, string value)
        {
            this.name = name;
            oldValue = ConfigurationManager.AppSettings[name];
            Write(name, value);
        }

        public static TestSettings Set(string name, string value)
        {
            return new TestSettings(name, value);
        }

        public void Dispose()
        {
            Write(name, oldValue);
        }

        private static void Write(string name, string value)
        {
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(name);
            if (value != null)
                config.AppSettings.Settings.Add(name, value);
            config.Save();
            ConfigurationManager.RefreshSection("appSettings");
            // Mono's RefreshSection does nothing: its configuration system keeps the file it read
            // first in the field cfg, so that is dropped to have the file read again.
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            FieldInfo cached = system.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance);
            if (cached != null)
                cached.SetValue(system, null);
        }
    }
}
