/*
 * Applies the shared paging multi-edit to BGM route commands, adding a fixed title and a list of
 * BGM input choices.
 */
using TALDEZA.TaldeTro.Commands;
using System.Collections.Generic;

namespace TALDEZA.TaldeTro.Commands
{
	public class MultiEditPagingBgmRoute : MultiEditCommand<PagingBgmRoute>
	{
		public MultiEditPagingBgmRoute(System.Collections.Generic.IEnumerable<PagingBgmRoute> cmds)
			: base(cmds)
		{

		}

		public string Title
		{
			get
			{
				return "BGM Route Command Settings";
			}
		}


		public IEnumerable<BgmChoice> BgmChoices
		{
			get
			{
				// Rebuilt on each read. Index 0 is Off, then one entry per configured BGM input,
				// so a BgmCount of 3 gives Off and BGM 1 to BGM 3 with indexes 0 to 3.
				List<BgmChoice> _BgmChoices = new List<BgmChoice>();
				_BgmChoices.Add(new BgmChoice() { Label = "Off", Index = 0 });
				for (int i = 0; i < DesignSettings.Current.BgmCount; i++)
				{
					_BgmChoices.Add(new BgmChoice() { Label = string.Format("BGM {0}", i + 1), Index = i + 1 });
				}
				return _BgmChoices;
			}
		}

		public class BgmChoice
		{
			public string Label { get; set; }
			public int Index { get; set; }

			public override string ToString()
			{
				return Label;
			}
		}


	}
}
