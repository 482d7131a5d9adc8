/*
 * Holds the settings shared by all softphones, the ordered codec list and the softphone list, and
 * moves them to and from settings/qtel_config.xml with XmlSerializer. Load reads the file through
 * AsyncFile, trims the codec list and calls Init on each phone. DefaultExtract merges a file on
 * disk with the design's phone inventory and writes it back. Update fills each phone's live state
 * from a status file fetched through a communication method. A static list of interface choices is
 * rebuilt when DesignSettings.Current changes CoreModel, and any change to the codec collection
 * marks the design dirty.
 */
using System.Threading.Tasks;
using System.Windows;
using System;
using System.Net;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace TALDEZA.TaldeTro.Softphone
{
	[Serializable]
	public class Manager : PropertyNotifier
	{
		public void Init()
		{
			foreach(var p in Softphones) { p.Init(); }
		}

		public Version Version { get; set; }

		int _SIPPort = 5060;
		public int SIPPort
		{
			get { return _SIPPort; }
			set { _SIPPort = value; OnPropertyChanged("SIPPort"); }
		}

		int _DTMFPayloadType = 101;
		public int DTMFPayloadType
		{
			get { return _DTMFPayloadType; }
			set { _DTMFPayloadType = value; OnPropertyChanged("DTMFPayloadType"); }
		}

		bool _SIPLogging;
		public bool SIPLogging
		{
			get { return _SIPLogging; }
			set { _SIPLogging = value; OnPropertyChanged("SIPLogging"); }
		}

		/// <summary>
		/// The order of this collection is the priority order, and CodecView moves items within it.
		/// </summary>
		ObservableCollection<Codec> _Codecs = new ObservableCollection<Codec>();

		bool _EnableSRTP;
		public bool EnableSRTP
		{
			get { return _EnableSRTP; }
			set { _EnableSRTP = value; OnPropertyChanged("EnableSRTP"); }
		}

		bool _EnableStun;
		public bool EnableStun
		{
			get { return _EnableStun; }
			set { _EnableStun = value; OnPropertyChanged("EnableStun"); }
		}

		string _StunServer;
		public string StunServer
		{
			get { return _StunServer; }
			set { if (_StunServer != value) { _StunServer = value; OnPropertyChanged("StunServer"); } }
		}

		bool _EnableDTMFInfo;
		public bool EnableDTMFInfo
		{
			get { return _EnableDTMFInfo; }
			set { if (_EnableDTMFInfo != value) { _EnableDTMFInfo = value; OnPropertyChanged("EnableDTMFInfo"); } }
		}
		public bool IsDisableDTMFInfo
		{
			get { return !EnableDTMFInfo; }
		}

		bool _DisableHold;
		public bool DisableHold
		{
			get { return _DisableHold; }
			set { _DisableHold = value; OnPropertyChanged("DisableHold"); }
		}

		bool _EnableTLSStaticCiphers;
		public bool EnableTLSStaticCiphers
		{
			get { return _EnableTLSStaticCiphers; }
			set { _EnableTLSStaticCiphers = value; OnPropertyChanged("EnableTLSStaticCiphers"); }
		}

		ObservableCollection<Softphone> _Softphones = new ObservableCollection<Softphone>();

		/// <summary>
		/// This property is get-only, so XmlSerializer fills the existing collection on load
		/// instead of replacing it, and the watcher attached in the constructor stays on the right
		/// instance.
		/// </summary>
		public ObservableCollection<Codec> Codecs { get { return _Codecs; } }
		public ObservableCollection<Softphone> Softphones { get { return _Softphones; } }
		public bool HasContacts { get; set; }
		public bool HasPhones { get { return Softphones.Count > 0; } }

		string _Interface = "LAN A";
		public string Interface
		{
			get { return _Interface; }
			set { _Interface = value; OnPropertyChanged("Interface"); }
		}

		public Manager()
		{
            // The field initializer has already set _Codecs at this point, so the watcher observes
            // the same instance that Codecs exposes.
            _CodecWatcher = new CollectionWatcher<Codec>(_Codecs);
            _CodecWatcher.CollectionChanged += () =>
                {
                    if (DesignSettings.Current != null)
                    {
                        DesignSettings.Current.IsDirty = true;
                    }
                };
		}

		static ObservableCollection<InterfaceChoice> _InterfaceChoices = new ObservableCollection<InterfaceChoice>();
		public static IEnumerable<InterfaceChoice> InterfaceChoices { get { return _InterfaceChoices; } }
		static Manager() 
		{
			// This runs once per type. If no design is current at that moment, the choices stay
			// empty and no listener is attached.
			if (DesignSettings.Current != null)
			{
				DesignSettings.Current.PropertyChanged += new PropertyChangedEventHandler(Current_PropertyChanged);
				UpdateInterfaces();
			}
		}

		static void UpdateInterfaces()
		{
			_InterfaceChoices.Clear();
			var model = DesignSettings.Current.CoreModel;
			// Core250i gets two entries, and the second is labelled LAN B/AUX but stores LAN B.
			// Core500i gets three, and its AUX entry stores AUX A. Any other model gets all four.
			if (model == "Core250i")
			{
				_InterfaceChoices.Add(new InterfaceChoice() { Label = "LAN A", Value = "LAN A" });
				_InterfaceChoices.Add(new InterfaceChoice() { Label = "LAN B/AUX", Value = "LAN B" });
			}
			else if (model == "Core110f")
			{
				_InterfaceChoices.Add(new InterfaceChoice() { Label = "LAN A", Value = "LAN A" });
				_InterfaceChoices.Add(new InterfaceChoice() { Label = "LAN B", Value = "LAN B" });
			}
			else if (model == "Core500i")
			{
				_InterfaceChoices.Add(new InterfaceChoice() { Label = "LAN A", Value = "LAN A" });
				_InterfaceChoices.Add(new InterfaceChoice() { Label = "LAN B", Value = "LAN B" });
				_InterfaceChoices.Add(new InterfaceChoice() { Label = "AUX", Value = "AUX A" });
			}
			else
			{
				_InterfaceChoices.Add(new InterfaceChoice() { Label = "LAN A", Value = "LAN A" });
				_InterfaceChoices.Add(new InterfaceChoice() { Label = "LAN B", Value = "LAN B" });
				_InterfaceChoices.Add(new InterfaceChoice() { Label = "AUX A", Value = "AUX A" });
				_InterfaceChoices.Add(new InterfaceChoice() { Label = "AUX B", Value = "AUX B" });
			}
		}

		static void Current_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "CoreModel")
			{
				UpdateInterfaces();
			}
		}

		/// <summary>
		/// Relative path of the config inside the design folder or the AsyncFile store. The status
		/// file name is turned into a URI by the communication method.
		/// </summary>
		static string _GlobalConfigFile = @"settings/qtel_config.xml";
		static string _StatusFile = "qtel_status.xml";

        private CollectionWatcher<Codec> _CodecWatcher;

		/// <summary>
		/// Phones are matched to status entries by Name. A match copies Message and State, and
		/// falls back to the state name (for example "Registered") when the message is empty. A
		/// phone with no entry becomes NO STATUS and Failed. Any exception while downloading or
		/// parsing marks every phone Failed and shows the exception text.
		/// </summary>
		public async Task Update(TALDEZA.QSys.Discovery.CommunicationMethod commMethod)
		{
			try
			{
				WebClient web = new WebClient();
				var uri = commMethod.MakeUri(_StatusFile);
				using (var stream = new MemoryStream(await web.DownloadDataTaskAsync(uri)))
				{
					XmlSerializer xml = new XmlSerializer(typeof(Status.Softphones));
					var results = xml.Deserialize(stream) as Status.Softphones;
					foreach (var phone in _Softphones)
					{
						var softphone = results.FirstOrDefault(p => p.Name == phone.Name);
						if (softphone != null)
						{
							phone.StatusString = softphone.Message;
							phone.State = softphone.State;
							if (string.IsNullOrEmpty(phone.StatusString))
							{
								phone.StatusString = phone.State.ToString();
							}
						}
						else
						{
							phone.StatusString = "NO STATUS";
							phone.State = PhoneState.Failed;
						}
					}
				}
			}
			catch(Exception e)
			{
				foreach(var phone in _Softphones)
				{
					phone.StatusString = e.Message;
					phone.State = PhoneState.Failed;
				}
			}
		}

        /// <summary>
        /// Starts from a new Manager, so a missing or unreadable file yields defaults. Exceptions
        /// are swallowed, and if a later step fails after deserialising, the partly processed
        /// loaded object is returned.
        /// </summary>
        public static async Task<Manager> Load(AsyncFile asyncFile)
		{
			Manager saved = new Manager();
			try
			{
				XmlSerializer xml = new XmlSerializer(typeof(Manager));
				using(Stream reader = await asyncFile.Load( _GlobalConfigFile))
				{
					saved = xml.Deserialize(reader) as Manager;
					// Selects the saved codecs whose Name is not in Codec.DefaultCodecs, so that
					// they can be removed.
					var defaultCodecs = saved.Codecs.Where(x => !Codec.DefaultCodecs.Contains(x.Name));
					if (defaultCodecs != null)
					{
						// ToList takes a snapshot of the lazy query first, because removing items
						// while enumerating it would change the collection under the enumerator
						// and throw.
						foreach (var r in defaultCodecs.ToList())
						{
							saved.Codecs.Remove(r);
						}
					}

					// If the file lacks G729, it is appended last, which is the lowest priority,
					// and enabled.
					if (!saved.Codecs.Any(x => x.Name == "G729"))
					{
						saved.Codecs.Add(new Codec { Name = "G729", PrettyName = "G.729", IsEnabled = true });
					}

					saved.Init();
				}
			}
			catch(Exception ) { }

			return saved;
		}

		public void Save(string path)
		{
			// The version is stamped before serialising so the written XML carries the current
			// version.
			Version = DesignSettings.CurrentVersion;
			XmlSerializer xml = new XmlSerializer(typeof(Manager));
			using (FileStream stream = new FileStream(path, FileMode.Create))
			using (TextWriter writer = new StreamWriter(stream))
			{
				xml.Serialize(writer, this);
			}
		}

		public async Task Save(AsyncFile asyncFile)
		{
			Version = DesignSettings.CurrentVersion;
			XmlSerializer xml = new XmlSerializer(typeof(Manager));
			using (MemoryStream ms = new MemoryStream())
			using (TextWriter writer = new StreamWriter(ms))
			{
				xml.Serialize(writer, this);
				// Pushes the StreamWriter's buffered text into ms before the stream is handed on.
				// Without this the stream may be missing the end of the XML.
				writer.Flush();
				await asyncFile.Save(ms, _GlobalConfigFile, "");
			}
		}

		/// <summary>
		/// Merges the config saved under path with the design inventory and writes the result back.
		/// For example, with saved phones A and B and inventory B and C, B keeps its saved settings
		/// but takes the inventory Name, A is dropped, and C is added, giving B then C. Codecs are
		/// seeded from Codec.List only when none exist. HasContacts and EnableTLSStaticCiphers can
		/// be switched on here but never off.
		/// </summary>
		public static void DefaultExtract(string path, List<Softphone> inventoryPhones , bool hasContacts, bool enableStaticCiphers)
		{
			Manager saved = new Manager();
			try
			{
				string file = System.IO.Path.Combine(path, _GlobalConfigFile);
				if (System.IO.File.Exists(file))
				{
					XmlSerializer xml = new XmlSerializer(typeof(Manager));
					using (FileStream reader = new FileStream(file, FileMode.Open))
					{
						saved = xml.Deserialize(reader) as Manager;
					}
				}
			}
			catch (Exception ) { }
			if(enableStaticCiphers)
			{
				saved.EnableTLSStaticCiphers = true;
			}
			var savedPhones = saved.Softphones.ToList();
			// The dictionary is keyed by Guid. ToDictionary throws on a duplicate Guid in the
			// inventory, and this line runs outside the try.
			Dictionary<string, Softphone> designPhonesDict = inventoryPhones.ToDictionary(sp => sp.Guid);
			foreach (var sp in saved.Softphones)
			{
				Softphone value;
				if(designPhonesDict.TryGetValue(sp.Guid, out value))
				{
					sp.Name = value.Name;
				}
			}

			//delete phones that are no longer in the design inventory
			savedPhones.RemoveAll(sp => !designPhonesDict.Keys.Contains(sp.Guid));
			//remove phones already in saved collection, so that we will never be adding duplicate phones
			foreach (var sp in savedPhones)
			{
				// After this loop the dictionary holds only inventory phones that have no saved
				// counterpart.
				designPhonesDict.Remove(sp.Guid);
			}

			//add any phones not already in the saved collection
			foreach (var newPhone in designPhonesDict.Values)
			{
				savedPhones.Add(newPhone);
			}

			saved.Softphones.Clear();
			foreach (var sp in savedPhones)
			{
				saved.Softphones.Add(sp);
			}

			if(saved.Codecs.Count == 0)
			{
				foreach(var codec in Codec.List)
				{
					saved.Codecs.Add(codec);
				}
			}

			saved.HasContacts |= hasContacts;
			saved.Save(System.IO.Path.Combine(path, _GlobalConfigFile));
		}

	}
}
