/*
 * Applies the shared paging multi-edit to aux route commands, adding only a fixed title.
 */
using TALDEZA.TaldeTro.Commands;

namespace TALDEZA.TaldeTro.Commands
{
	public class MultiEditPagingAuxRoute : MultiEditCommand<PagingAuxRoute>
	{
		public MultiEditPagingAuxRoute(System.Collections.Generic.IEnumerable<PagingAuxRoute> cmds)
			: base(cmds)
		{

		}

		public string Title
		{
			get
			{
				return "Aux Route Command Settings";
			}
		}
	}
}
