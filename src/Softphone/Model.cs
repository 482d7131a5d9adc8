/*
 * Defines a softphone's account settings and live status, and the states that status can take.
 * Setters raise PropertyChanged only when the value actually changes. Equality and hashing follow
 * Guid, so phones from a saved file and from the design inventory can be matched. The indexer
 * supplies per-field validation, which the edit dialog's Save command reads through Error.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System;
using System.Collections.ObjectModel;

namespace TALDEZA.TaldeTro.Softphone
{
	/// <summary>
	/// Manager.Update sets this from the device status, and uses Failed when no status is found or
	/// fetching fails.
	/// </summary>
	public enum PhoneState
	{
		Failed,
		WaitingToRetry,
		Unregistered,
		Registered,
		NetworkFailure,
		AuthenticationFailure,
		NegotiationFailure,
		InProgress
	}


	public class Softphone: PropertyNotifier, IDataErrorInfo
	{
		string _Name;
		public string Name
		{
			get { return _Name; }
			set { if(_Name != value) { _Name = value; OnPropertyChanged("Name"); } }
		}

		string _CIDName;
		public string CIDName
		{
			get { return _CIDName; }
			set { if(_CIDName != value) { _CIDName = value; OnPropertyChanged("CIDName"); } }
		}

		string _UserName = "DefaultUser";
		public string UserName
		{
			get { return _UserName; }
			set { if(_UserName != value) { _UserName = value; OnPropertyChanged("UserName"); } }
		}

		string _Proxy;
		public string Proxy
		{
			get { return _Proxy; }
			set { if(_Proxy != value) { _Proxy = value; OnPropertyChanged("Proxy"); } }
		}

		string _BackupProxy;
		public string BackupProxy
		{
			get { return _BackupProxy; }
			set { if(_BackupProxy != value) { _BackupProxy = value; OnPropertyChanged("BackupProxy"); } }
		}

		[NonSerialized()]
		public static ObservableCollection<PhoneTransports> _allTransports;
		static Softphone()
		{
			_allTransports = new ObservableCollection<PhoneTransports>();
			_allTransports.Add(PhoneTransports.UDP);
			_allTransports.Add(PhoneTransports.TCP);
			_allTransports.Add(PhoneTransports.TLS);
		}
		public static ObservableCollection<PhoneTransports> AllTransports
		{
			get { return _allTransports; }
		}

		PhoneTransports _transport;
		public PhoneTransports Transport
		{
			get { return _transport; }
			set { if (_transport != value) { _transport = value; OnPropertyChanged("Transport"); } }
		}

		string _AuthId;
		public string AuthId
		{
			get { return _AuthId; }
			set { if(_AuthId != value) { _AuthId = value; OnPropertyChanged("AuthId"); } }
		}

		string _Password;
		public string Password
		{
			get { return _Password; }
			set { if (_Password != value) { _Password = value; OnPropertyChanged("Password"); } }
		}

		string _Domain;
		public string Domain
		{
			get { return _Domain; }
			set { if(_Domain != value) { _Domain = value; OnPropertyChanged("Domain"); } }
		}

		string _RegTimeout;
		public string RegTimeout
		{
			get { return _RegTimeout; }
			set { if(_RegTimeout != value) { _RegTimeout = value; OnPropertyChanged("RegTimeout"); } }
		}

		string _RingTone = "US";
		public string RingTone
		{
			get { return _RingTone; }
			set { if(_RingTone != value) { _RingTone = value; OnPropertyChanged("RingTone"); } }
		}

		bool? _IsRegistered = false;
		public bool? IsRegistered
		{
			get { return _IsRegistered; }
			// Also raises Proxy so the binding re-validates Proxy, because whether Proxy is
			// required depends on IsRegistered.
			set { if(_IsRegistered != value) { _IsRegistered = value; OnPropertyChanged("IsRegistered"); OnPropertyChanged("Proxy"); } }
		}

		int? _RetryTimeout = 30;
		public int? RetryTimeout
		{
			get { return _RetryTimeout; }
			set { if(_RetryTimeout != value) { _RetryTimeout = value; OnPropertyChanged("RetryTimeout"); } }
		
		}

		PhoneState _State = PhoneState.Failed;
		public PhoneState State
		{
			get { return _State; }
			set { if (_State != value) { _State = value; _OnPropertyChanged("State"); } }
		}

		string _StatusString = "UNKNOWN";
		public string StatusString
		{
			get { return _StatusString; }
			set { if (_StatusString != value) { _StatusString = value; _OnPropertyChanged("StatusString"); } }
		}

		public Softphone() { }

		/// <summary>
		/// Two phones are equal when their Guids are equal, whatever their other fields hold.
		/// GetHashCode matches this, so phones work as dictionary keys.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is Softphone)
			{
				return this.Guid.Equals((obj as Softphone).Guid);
			}
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return Guid.GetHashCode();
		}

		public void Init()
		{
			// Fills the CID name from Name only when it is null or empty, so an explicit CID name
			// is kept.
			if (string.IsNullOrEmpty(CIDName))
			{
				CIDName = Name;
			}
		}

		public string Error { get; set; }
		/// <summary>
		/// IDataErrorInfo validation for one property at a time. Error is reset on every call and
		/// left holding the message for the property just checked, so it reflects only the most
		/// recent lookup. Proxy is required only when IsRegistered is true; when it is null or
		/// false, Proxy may stay empty.
		/// </summary>
		public string this[string name]
		{
			get
			{
				Error = null;

				if(name == "UserName" && string.IsNullOrEmpty(UserName))
				{
					Error = "User Name required";
				}

				if (name == "CIDName" && string.IsNullOrEmpty(CIDName))
				{
					Error = "CID Name required";
				}

				if (name == "Proxy" && string.IsNullOrEmpty(Proxy))
				{
					if (IsRegistered == true)
					{
						Error = "Proxy required when registering";
					}
				}

				return Error;
			}
		}
	}

}
