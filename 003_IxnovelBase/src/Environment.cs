/*
 * Keeps a serializable map from variable names to Path values. UpdateEnvironmentVariable adds or
 * overwrites an entry. SetEnvironment writes every entry into the current process environment and
 * into the application's per-user registry key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Ixnovel.Base
{
    [Serializable]
    public class Environment
    {
        public EnvironmentDictionary Settings { get; private set; }

        public Environment()
        {
            Settings = new EnvironmentDictionary();
        }

        public void UpdateEnvironmentVariable(string name, Path path)
        {
            if (Settings.ContainsKey(name))
            {
                Settings[name] = path;
                return;
            }

            Settings.Add(name, path);
        }

        public void SetEnvironment()
        {
            foreach (KeyValuePair<string, Path> kvp in Settings)
            {
                // Process scope means only this process and the processes it starts afterwards see
                // the value, which is the Path's already expanded text.
                System.Environment.SetEnvironmentVariable(kvp.Key, kvp.Value.Value, EnvironmentVariableTarget.Process);
                using (var registry = Application.UserAppDataRegistry)
                    registry?.SetValue(kvp.Key, kvp.Value.Value);
            }
        }
    }

    [Serializable]
    public class EnvironmentDictionary : Dictionary<string, Path>
    {
        public EnvironmentDictionary()
        {
        }

        /// <summary>
        /// Deserialization constructor the Dictionary base requires to restore its entries.
        /// </summary>
        protected EnvironmentDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

}
