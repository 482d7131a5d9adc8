/*
 * Groups several control commands for one shared edit, giving a fixed title, the commands as plain
 * Command items, and a Validate that accepts any state.
 */
using TALDEZA.TaldeTro.EditHelper;
using System.Collections.Generic;
using System.Linq;

namespace TALDEZA.TaldeTro.Commands
{
	public class MultiEditControl : MultiEdit<ControlCommand>, IMultiCommands
	{
		public MultiEditControl(IEnumerable<ControlCommand> cmds)
			: base(cmds)
		{
		}

		public string Title
		{
			get
			{
				return "Control Command Settings";
			}
		}

		public System.Collections.Generic.IEnumerable<Command> Commands
		{
			get
			{
				return this.Items.Cast<Command>();
			}
		}


		public void Validate()
		{
			//nothing right now
		}
	}
}
