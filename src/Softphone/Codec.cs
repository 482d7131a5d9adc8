/*
 * Describes one audio codec the softphones can offer and holds the built-in catalogue. Manager
 * loads, prunes and orders Codec lists from these static members, and the codec view reorders
 * them. IsEnabled raises PropertyChanged so bound check boxes stay in step.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace TALDEZA.TaldeTro.Softphone
{
	public class Codec: INotifyPropertyChanged
	{
		public static List<string> DefaultCodecs {
			// Returns a new list on every read, so callers may change it freely. Manager.Load
			// removes saved codecs whose Name is not in this list.
			get { return new List<string>() { "G722", "G729", "G726-32", "PCMU", "PCMA", "AAL2-G726-32"}; }
		}
		public static IEnumerable<Codec> List {
			get {
				return new List<Codec>
				{
					new Codec() {Name = "G722", PrettyName = "G.722", IsEnabled = true},
                    new Codec() {Name = "G726-32", PrettyName="G.726 32k", IsEnabled = true},
                    new Codec() {Name = "G729", PrettyName = "G.729", IsEnabled = true},
				    new Codec() {Name = "PCMU", PrettyName = "G.711 ulaw", IsEnabled = true},
					new Codec() {Name = "PCMA", PrettyName = "G.711 alaw", IsEnabled = true},
					new Codec() {Name = "AAL2-G726-32", PrettyName="G.726 32k (AAL2)"}
				};
			}
		}

		public string PrettyName { get; set; }
		public string Name { get; set; }

		
		bool _IsEnabled;
		public bool IsEnabled
		{
			get { return _IsEnabled; }
			set { if (_IsEnabled != value) { _IsEnabled = value; OnPropertyChanged("IsEnabled"); } }
		}

		void OnPropertyChanged(string prop)
		{
			if(PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(prop));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
