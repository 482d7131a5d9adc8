using System.Collections.Generic;
using TALDEZA.TaldeTro.EditHelper;

namespace TALDEZA.TaldeTro.Commands
{
    /// <summary>
    /// An edit of one or more commands; Validate throws with the message to show when the
    /// edit cannot be accepted.
    /// </summary>
    public interface IMultiCommands
    {
        IEnumerable<Command> Commands { get; }
        void Validate();
    }

    /// <summary>
    /// An edit of one or more paging commands.
    /// </summary>
    public interface IMultiEditCommand : IMultiEdit
    {
    }
}
