// Stand-in for the phone's runtime: the application's settings, a key/value store that is read
// from the application's isolated store on first use and written back to it on Save().
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FILE = "__ApplicationSettings";
        private static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private IsolatedStorageSettings()
        {
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            if (store.FileExists(FILE))
            {
                using (var stream = store.OpenFile(FILE, FileMode.Open, FileAccess.Read))
                {
                    // Each value is written with its type, so it is read back as the same type.
                    values = (Dictionary<string, object>)serializer.ReadObject(stream);
                }
            }
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null)
                {
                    applicationSettings = new IsolatedStorageSettings();
                }
                return applicationSettings;
            }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return values.Remove(key);
        }

        public void Save()
        {
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            using (var stream = store.OpenFile(FILE, FileMode.Create, FileAccess.Write))
            {
                serializer.WriteObject(stream, values);
            }
        }
    }
}
