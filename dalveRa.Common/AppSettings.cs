/*
 * Reads and writes the appSettings section of the running executable's configuration file through
 * one lazily created instance. The static Get, Set and Save methods forward to private instance
 * methods, so all callers share one opened Configuration object. Set changes values only in
 * memory; they reach the file and ConfigurationManager's cached view only when Save runs.
 */
using System;
using System.Configuration;
using System.Linq;

namespace dalveRa.Common
{
    public class AppSettings : IDisposable
    {
        /// <summary>
        /// Lazy&lt;T&gt; uses thread-safe creation by default, so concurrent first calls still open
        /// the configuration file only once.
        /// </summary>
        private static readonly Lazy<AppSettings> _instance =
        new Lazy<AppSettings>(() => new AppSettings());

        private static AppSettings Instance
        {
            get
            {
                return _instance.Value;
            }
        }

        bool disposed = false;
        Configuration config = null;
        public AppSettings()
        {
            config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        }

        private T GetInternal<T>(string key)
        {
            // For a key that is not in the section the indexer returns null, so reading Value
            // throws NullReferenceException.
            var value = config.AppSettings.Settings[key].Value;

            // Convert.ChangeType parses with the current culture. For example, the stored string
            // "42" read as int gives 42, while "abc" throws FormatException.
            return (T)Convert.ChangeType(value, typeof(T));
        }

        private void SetInternal(string key, string value)
        {
            var settings = config.AppSettings.Settings;

            // Existing keys are overwritten in place and new keys are added, so Set works as an
            // upsert.
            var hasSetting = settings.AllKeys.Any(o => o == key);
            if (hasSetting)
                settings[key].Value = value;
            else
                settings.Add(key, value);
        }

        
        private void SaveInternal()
        {
            // Modified mode writes only the settings that changed. RefreshSection then drops the
            // cached section so later ConfigurationManager.AppSettings reads see the saved values.
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        
        public static T Get<T>(string key)
        {
            return Instance.GetInternal<T>(key);
        }

        public static void Set(string key, string value)
        {
            Instance.SetInternal(key, value);
        }

        public static void Save()
        {
            Instance.SaveInternal();
        }

        // Dispose() calls Dispose(true)
        public void Dispose()
        {
            Dispose(true);
            // tell the GC that the Dispose method was called and it doesn’t need to invoke the Finalize method.
            GC.SuppressFinalize(this);
        }

        ~AppSettings()
        {
            Dispose(false);
        }


        // Implementation of Dispose pattern.
        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                config = null;
            }

            // Indicate that the instance has been disposed.
            disposed = true;
        }
    }
}
