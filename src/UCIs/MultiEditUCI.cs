/*
 * Edits several UCIs at once and adds shared access specs for allowed users and tags on top of the
 * base multi-edit. Specs are built lazily from all edited items and pushed back onto each item in
 * Apply. A change to any spec raises AtLeastOneSelected, so bound UI can refresh.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using TALDEZA.TaldeTro.EditHelper;
using TALDEZA.TaldeTro.Security;

namespace TALDEZA.TaldeTro.UCIs
{
    internal class MultiEditUCI : MultiEdit<UCI>, INotifyPropertyChanged
    {
        public MultiEditUCI(IEnumerable<UCI> items) : base(items) { }

        public override void Apply()
        {
            base.Apply();

            // apply access spec
            foreach (var item in this.EditedItems)
            {
                // Specs is built only when it is read, so if it never was, Apply changes no access
                // lists.
                if (_Specs != null)
                    foreach (BaseSpec spec in _Specs)
                    {
                        spec.Apply(item.AllowedUsers);
                        spec.Apply(item.AllowedTags);
                    }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private IEnumerable<BaseSpec> _Specs;
        public IEnumerable<BaseSpec> Specs
        {
            get
            {
                // create specs
                if (_Specs == null)
                {
                    UserSpecManager userSpecMgr = new UserSpecManager();
                    foreach (UCI item in this.EditedItems)
                        userSpecMgr.Add(item.AllowedTags, item.AllowedUsers);
                    // _Specs is assigned before any event is raised, so a handler that reads
                    // AtLeastOneSelected gets the built list instead of starting a second build.
                    _Specs = userSpecMgr.AllowedUserSpecs;

                    // attach changed event to specs
                    foreach (var spec in _Specs)
                    {
                        var notifier = spec as INotifyPropertyChanged;
                        if (notifier != null)
                            notifier.PropertyChanged += (s, e) =>
                            {
                                if (PropertyChanged != null)
                                    PropertyChanged(this, new PropertyChangedEventArgs("AtLeastOneSelected"));
                            };
                    }

                    // notify of new specs 
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("AtLeastOneSelected"));
                }
                return _Specs;
            }
        }

        public bool AtLeastOneSelected
        {
            get
            {
                // A selected tag spec counts only if it has users. A selected user spec always
                // counts.
                if (Specs.OfType<TagSpec>().Any(t => t.IsSelected == true && t.Users.Count > 0))
                    return true;

                return Specs.OfType<UserSpec>().Any(u => u.IsSelected == true);
            }
        }
    }
}
