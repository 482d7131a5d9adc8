/*
 * Multi-edit wrapper over a set of softphones, used by the softphone edit dialog.
 */
using TALDEZA.TaldeTro.EditHelper;
using System.Collections.Generic;

namespace TALDEZA.TaldeTro.Softphone
{
	class MultiEditSoftphone: MultiEdit<Softphone>
	{
		public MultiEditSoftphone(IEnumerable<Softphone> items) : base(items)
		{
		}
	}
}
