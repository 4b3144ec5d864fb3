// Stands in for the Windows Phone 7.1 platform's API (System.IO.IsolatedStorage.IsolatedStorageSettings):
// a dictionary kept in one file of the application's IsolatedStorageFile store, read back on first
// use. Each value is written with its type, so int, bool and enum values come back as they went in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The platform class is also an IDictionary&lt;string, object&gt; with Remove, TryGetValue,
    /// Count, Keys and Values; this stub has none of them.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings m_ApplicationSettings;
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (m_ApplicationSettings == null)
                {
                    m_ApplicationSettings = new IsolatedStorageSettings();
                }
                return m_ApplicationSettings;
            }
        }

        private IsolatedStorageSettings()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                {
                    return;
                }
                using (var reader = new StreamReader(store.OpenFile(FileName, FileMode.Open)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var parts = line.Split('\t');
                        var type = Type.GetType(parts[1], true);
                        m_Values[parts[0]] = type.IsEnum ? Enum.Parse(type, parts[2])
                            : Convert.ChangeType(parts[2], type, CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        public object this[string key]
        {
            get { return m_Values[key]; }
            set { m_Values[key] = value; }
        }

        public bool Contains(string key)
        {
            return m_Values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            m_Values.Add(key, value);
        }

        public void Clear()
        {
            m_Values.Clear();
        }

        public void Save()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.OpenFile(FileName, FileMode.Create)))
            {
                foreach (var pair in m_Values)
                {
                    // Values come back only if Convert.ChangeType or Enum.Parse can rebuild them
                    // from this text; the platform class uses DataContractSerializer instead.
                    writer.WriteLine(pair.Key + "\t" + pair.Value.GetType().AssemblyQualifiedName + "\t"
                        + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
