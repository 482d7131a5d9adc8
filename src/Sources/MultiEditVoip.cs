/*
 * Multi-edit model for VoIP interfaces, reusing the priority-source editing and reporting that
 * commands can be edited for them.
 */
namespace TALDEZA.TaldeTro.Sources
{
    using System.Collections.Generic;
    using System.Linq;
    using TALDEZA.TaldeTro.EditHelper;

    class MultiEditVoip : MultiEditPrioritySource<VoipInterface>, IMultiEditBase
    {
        public MultiEditVoip(IEnumerable<VoipInterface> items) : base(items.OfType<PriorityCommandSource>())
        {
        }

        public override bool AreCommandsAvailable
        {
            get { return true; }
        }
    }
}
