/*
 * SNMP settings for version 2 (access and community) and version 3 (access, security level, user,
 * authentication and privacy passwords and protocols). Each property raises change notification
 * for binding, and IDataErrorInfo supplies validation. Save writes the whole object as JSON to one
 * fixed relative path through the given AsyncFile. Load reads it back and falls back to a fresh
 * instance with its defaults. Enum properties are written as their names rather than as numbers.
 */
namespace TALDEZA.TaldeTro.Snmp
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [Serializable]
    public class Manager : PropertyNotifier, IDataErrorInfo
    {
        private Access _V2Access;
        [JsonConverter(typeof(StringEnumConverter))]
        public Access V2Access
        {
            get { return _V2Access; }
            set
            {
                // Notifies only on a real change, so assigning the same value raises no
                // PropertyChanged. The other setters follow the same pattern.
                if (_V2Access != value)
                {
                    _V2Access = value;
                    OnPropertyChanged( nameof(V2Access));
                }
            }
        }

        /// <summary>
        /// Used until a loaded file supplies another value.
        /// </summary>
        private string _V2Community = "public";
        public string V2Community
        {
            get { return _V2Community; }
            set
            {
                if (_V2Community != value)
                {
                    _V2Community = value;
                    OnPropertyChanged( nameof(V2Community));
                }
            }
        }

        private Access _V3Access;
        [JsonConverter(typeof(StringEnumConverter))]
        public Access V3Access
        {
            get { return _V3Access; }
            set
            {
                if (_V3Access != value)
                {
                    _V3Access = value;
                    OnPropertyChanged( nameof(V3Access));
                }
            }
        }

        private V3SecurityLevel _V3SecurityLevel;
        [JsonConverter(typeof(StringEnumConverter))]
        public V3SecurityLevel V3SecurityLevel
        {
            get { return _V3SecurityLevel; }
            set
            {
                if (_V3SecurityLevel != value)
                {
                    _V3SecurityLevel = value;
                    OnPropertyChanged( nameof(V3SecurityLevel));
                }
            }
        }

        private string _V3AuthUserName = "defaultuser";
        public string V3AuthUserName
        {
            get { return _V3AuthUserName; }
            set
            {
                if (_V3AuthUserName != value)
                {
                    _V3AuthUserName = value;
                    OnPropertyChanged( nameof(V3AuthUserName));
                }
            }
        }

        /// <summary>
        /// The default passwords are eight characters long, so a fresh instance passes the
        /// indexer's length check.
        /// </summary>
        private string _V3AuthPassword = "password";
        public string V3AuthPassword
        {
            get { return _V3AuthPassword; }
            set
            {
                if (_V3AuthPassword != value)
                {
                    _V3AuthPassword = value;
                    OnPropertyChanged( nameof(V3AuthPassword));
                }
            }
        }

        private V3AuthProtocol _V3AuthProtocol;
        [JsonConverter(typeof(StringEnumConverter))]
        public V3AuthProtocol V3AuthProtocol
        {
            get { return _V3AuthProtocol; }
            set
            {
                if (_V3AuthProtocol != value)
                {
                    _V3AuthProtocol = value;
                    OnPropertyChanged( nameof(V3AuthProtocol));
                }
            }
        }

        private V3Encryption _V3Encryption;
        [JsonConverter(typeof(StringEnumConverter))]
        public V3Encryption V3Encryption
        {
            get { return _V3Encryption; }
            set
            {
                if (_V3Encryption != value)
                {
                    _V3Encryption = value;
                    OnPropertyChanged( nameof(V3Encryption));
                }
            }
        }

        private string _V3PrivPassword = "password";
        public string V3PrivPassword
        {
            get { return _V3PrivPassword; }
            set
            {
                if (_V3PrivPassword != value)
                {
                    _V3PrivPassword = value;
                    OnPropertyChanged( nameof(V3PrivPassword));
                }
            }
        }

        /// <summary>
        /// Relative path shared by Save and Load. AsyncFile decides what it is relative to.
        /// </summary>
        private static string _GlobalConfigFile = "settings/snmp.json";

        public async Task Save(AsyncFile asyncFile)
        {
            // Every public property is serialized with its current value. The text is passed on as
            // UTF-8 bytes in a MemoryStream.
            string text = JsonConvert.SerializeObject(this);
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(text)))
            {
                await asyncFile.Save(ms, _GlobalConfigFile);
            }
        }

        public static async Task<Manager> Load(AsyncFile asyncFile)
        {
            Manager manager = new Manager();
            // Any failure here, such as a missing file or invalid JSON, leaves the defaults
            // constructed above; so does an empty file, which deserializes to null.
            try
            {
                using (Stream s = await asyncFile.Load(_GlobalConfigFile))
                {
                    // Json.NET builds the result through the parameterless constructor, so
                    // properties missing from the file keep their field-initializer defaults.
                    manager = JsonConvert.DeserializeObject<Manager>(await new StreamReader(s).ReadToEndAsync()) ?? manager;
                }
            }
            catch (Exception)
            {
            }

            return manager;
        }

        /// <summary>
        /// No object-level error is ever reported. Validation happens per property in the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        public string this[string name]
        {
            get
            {
                // Only the two v3 passwords are validated, and every other name returns null,
                // which binding treats as valid. A null, empty or 7-character password fails,
                // while an 8-character one passes.
                if (name == nameof(this.V3AuthPassword))
                {
                    if ((string.IsNullOrEmpty(V3AuthPassword)) || (this.V3AuthPassword.Length < 8))
                    {
                        return "Password must be at least 8 characters";
                    }
                }
                else if (name == "V3PrivPassword")
                {
                    if ((string.IsNullOrEmpty(V3PrivPassword)) || (this.V3PrivPassword.Length < 8))
                    {
                        return "Password must be at least 8 characters";
                    }
                }

                return null;
            }
        }
    }
}
