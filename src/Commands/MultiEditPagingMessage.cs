/*
 * Applies the shared paging multi-edit to play-message commands, adding only a fixed title.
 */
using TALDEZA.TaldeTro.Commands;

namespace TALDEZA.TaldeTro.Commands
{
	public class MultiEditPagingMessage : MultiEditCommand<PagingMessage>
	{
		public MultiEditPagingMessage(System.Collections.Generic.IEnumerable<PagingMessage> cmds)
			: base(cmds)
		{

		}

		public string Title
		{
			get
			{
				return "Play Message Command Settings";
			}
		}
	}
}
