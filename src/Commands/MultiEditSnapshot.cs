/*
 * Groups several snapshot commands for one shared edit, giving a fixed title, the commands as
 * plain Command items, and a Validate that accepts any state.
 */
using TALDEZA.TaldeTro.EditHelper;
using System.Collections.Generic;
using System.Linq;

namespace TALDEZA.TaldeTro.Commands
{
	public class MultiEditSnapshot : MultiEdit<SnapshotCommand>, IMultiCommands
	{
		public MultiEditSnapshot(IEnumerable<SnapshotCommand> cmds)
			: base(cmds)
		{

		}

		public string Title
		{
			get
			{
				return "Snapshot Command Settings";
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
