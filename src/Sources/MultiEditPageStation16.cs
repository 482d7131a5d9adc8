/*
 * Multi-edit model for the four-button logon-capable stations, adding allowed users and tags on
 * top of the shared button editing. UserSpecs is built lazily from every edited station's allowed
 * tags and users, then cached. Apply first runs the button and base apply, then applies each
 * cached spec to every station's user and tag collections. The edit dialog calls Validate before
 * it accepts OK, and a thrown message is shown to the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TALDEZA.TaldeTro.EditHelper;
using TALDEZA.TaldeTro.Sources;
using TALDEZA.TaldeTro.Commands;
using TALDEZA.TaldeTro.Configuration;
using TALDEZA.TaldeTro.Security;
using TALDEZA.TaldeTro.Tags;

namespace TALDEZA.TaldeTro.Sources
{
   /*
    * 
    * Page Station 16
    * 
    */

    class MultiEditPageStation16 : MultiEditPageStation<PageStation1600>
    {
        public MultiEditPageStation16(IEnumerable<PageStation> items) : base(items)
        {
        }

        public override bool AreCommandsAvailable
        {
            get { return true; }
        }

        public override bool AreUsersAvailable
        {
            get { return true; }
        }

        public override void Apply()
        {
            base.Apply();

            foreach (var ps in EditedItems)
            {
                // _UserSpecs is only filled once the UserSpecs getter has been read, for example
                // by Validate. If it was never read, no user or tag changes are applied.
                if (_UserSpecs != null)
                {
                    foreach (var s in _UserSpecs)
                    {
                        s.Apply(ps.AllowedUsers);
                        s.Apply(ps.AllowedTags);
                    }
                }
            }
        }

        IEnumerable<BaseSpec> _UserSpecs;
        public IEnumerable<BaseSpec> UserSpecs
        {
            get
            {
                // The specs are built once and cached, so later changes to the stations'
                // collections are not picked up.
                if (_UserSpecs == null)
                {
                    var mgr = new UserSpecManager();

                    foreach (var ps in EditedItems)
                    {
                        mgr.Add(ps.AllowedTags, ps.AllowedUsers);
                    }

                    _UserSpecs = mgr.AllowedUserSpecs;
                }

                return _UserSpecs;
            }
        }

        public void Validate()
        {
            foreach (var ps in EditedItems)
            {
                // Validate the AllowedUsers.  
                // There must be at least one user on the output
                // if IsLogonRequired and LimitAvailableUsers are true
                var isUserSelected = false;

                // A tri-state value is resolved per station: true forces the rule on, and null
                // (mixed) falls back to the station's own setting. For example, with Value null
                // and stations A true and B false, only A is checked.
                if (Value.IsLogonRequired == true || (Value.IsLogonRequired == null && ps.IsLogonRequired == true))
                {
                    if (Value.LimitAvailableUsers == true || (Value.LimitAvailableUsers == null && ps.LimitAvailableUsers == true))
                    {
                        foreach (var spec in UserSpecs)
                        {
                            var userSpec = spec as UserSpec;
                            if (userSpec != null)
                            {
                                // A spec that is explicitly selected counts. A mixed spec counts
                                // only if this station already allows that user or tag. A spec set
                                // to false never counts.
                                isUserSelected |= userSpec.IsSelected == true
                                    || (userSpec.IsSelected == null && ps.AllowedUsers.Contains(userSpec.Value));
                            }

                            var tagSpec = spec as TagSpec;
                            if (tagSpec != null)
                            {
                                isUserSelected |= tagSpec.IsSelected == true
                                    || (tagSpec.IsSelected == null && ps.AllowedTags.Contains(tagSpec.Value));
                            }
                        }

                        if (!isUserSelected)
                        {
                            // The first station that has no user fails the whole edit.
                            throw new Exception("At least one user must be selected for each Page Station if\r\n'Require User Logon' is enabled");
                        }
                    }
                }
            }
        }
    }
}
