/*
 * One entry for the interface picker: Label is the text shown and Value is the interface name, and
 * each raises change notification.
 */
namespace TALDEZA.TaldeTro.Softphone
{
	public class InterfaceChoice: PropertyNotifier
	{
		string _Value;
		public string Value
		{
			get { return _Value; }
			set { _Value = value; OnPropertyChanged("Value"); }
		}

		string _Label;
		public string Label
		{
			get { return _Label; }
			set { _Label = value; OnPropertyChanged("Label"); }
		}

		public InterfaceChoice() { }
	}
}
