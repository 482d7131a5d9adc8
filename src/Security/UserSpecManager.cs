using System.Collections.Generic;
using System.Linq;
using TALDEZA.TaldeTro.EditHelper;
using TALDEZA.TaldeTro.Security;
using TALDEZA.TaldeTro.Tags;

namespace TALDEZA.TaldeTro
{
    /// <summary>
    /// The choice of one user for the allowed users of the edited items.
    /// </summary>
    public class UserSpec : OutputSpec<User>
    {
        public override string Name
        {
            get { return Value.Name; }
        }
    }

    /// <summary>
    /// The choice of one tag for the allowed tags of the edited items, with the users that carry
    /// the tag.
    /// </summary>
    public class TagSpec : OutputSpec<Tag>
    {
        public List<User> Users { get; } = new List<User>();

        public override string Name
        {
            get { return string.Format("{0} ({1} Users)", Value.Name, Users.Count); }
        }
    }

    /// <summary>
    /// Builds one spec for each of the design's tags and users (the guest left out). A spec is
    /// selected when every added item allows it, clear when none does, and mixed (null) otherwise.
    /// </summary>
    public class UserSpecManager
    {
        readonly List<ICollection<Tag>> _Tags = new List<ICollection<Tag>>();
        readonly List<ICollection<User>> _Users = new List<ICollection<User>>();

        public void Add(ICollection<Tag> tags, ICollection<User> users)
        {
            _Tags.Add(tags);
            _Users.Add(users);
        }

        /// <summary>
        /// True when all of the items have a choice, false when none has, null (mixed) otherwise.
        /// </summary>
        internal static bool? Selection(int count, int of)
        {
            return count == of ? true : count == 0 ? (bool?)false : null;
        }

        public IEnumerable<BaseSpec> AllowedUserSpecs
        {
            get
            {
                var specs = new List<BaseSpec>();
                var users = DesignSettings.Current.UserManager.Users.Where(u => u.IsGuest != true).ToList();
                foreach (var tag in DesignSettings.Current.TagManager.Tags.OrderBy(t => t.Name))
                {
                    var spec = new TagSpec() { Value = tag, Grouping = "Tags", IsSelected = Selection(_Tags.Count(t => t.Contains(tag)), _Tags.Count) };
                    spec.Users.AddRange(users.Where(u => u.Tags.Contains(tag)));
                    specs.Add(spec);
                }
                foreach (var user in users.OrderBy(u => u.Name))
                {
                    specs.Add(new UserSpec() { Value = user, Grouping = "Users", IsSelected = Selection(_Users.Count(u => u.Contains(user)), _Users.Count) });
                }
                return specs;
            }
        }
    }
}
