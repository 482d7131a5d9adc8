using System.Collections.Generic;
using TALDEZA.TaldeTro.EditHelper;

namespace TALDEZA.TaldeTro.Sources
{
    /// <summary>
    /// The edit of one or more users or pieces of hardware; the views ask it which parts apply.
    /// </summary>
    public class MultiEditPrioritySource<T> : MultiEdit<T> where T : PriorityCommandSource, new()
    {
        public MultiEditPrioritySource(IEnumerable<PriorityCommandSource> items) : base(items)
        {
        }

        public virtual bool AreCommandsAvailable
        {
            get { return false; }
        }

        public virtual bool AreUsersAvailable
        {
            get { return false; }
        }
    }
}
