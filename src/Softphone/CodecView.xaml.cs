/*
 * Code-behind for the codec priority list: the up and down handlers move the selected Codec one
 * place within Manager.Codecs, whose order is the priority order.
 */
using System.Windows.Controls;

namespace TALDEZA.TaldeTro.Softphone
{
	public partial class CodecView 
	{
		public CodecView()
		{
			Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
			InitializeComponent();
		}

		Manager Manager
		{
			get { return DataContext as Manager; }
		}

		void UpPriority(object sender, System.EventArgs e)
		{
			var x = _List.SelectedItem as Codec;
			if (x != null)
			{
				var idx = Manager.Codecs.IndexOf(x);
				// Index 0 is already the top priority, and Move(0, -1) would throw.
				if (idx != 0)
				{
					Manager.Codecs.Move(idx, idx - 1);
				}
			}
		}

		void DownPriority(object sender, System.EventArgs e)
		{

			var x = _List.SelectedItem as Codec;
			if (x != null)
			{
				var idx = Manager.Codecs.IndexOf(x);
				if (idx != Manager.Codecs.Count - 1)
				{
					Manager.Codecs.Move(idx, idx + 1);
				}
			}
		}
	}
}
