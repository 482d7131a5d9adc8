/*
 * Applies the shared paging multi-edit to page commands, adding only a fixed title.
 */
using TALDEZA.TaldeTro.Commands;

namespace TALDEZA.TaldeTro.Commands
{
	public class MultiEditPagingRequest : MultiEditCommand<PagingRequest>
	{
		public MultiEditPagingRequest(System.Collections.Generic.IEnumerable<PagingRequest> cmds)
			: base(cmds)
		{

		}

		public string Title
		{
			get
			{
				return "Page Command Settings";
			}
		}
	}
}
