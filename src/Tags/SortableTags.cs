/*
 * Gives a set of tags an ordering so tag sets can be sorted. Both sets are walked in SortName
 * order and the first differing pair decides; if all pairs match, the shorter set comes first.
 * Tags are equal when their names are equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace TALDEZA.TaldeTro.Tags
{
    public class SortableTags : IComparable
    {
        public IEnumerable<Tag> Tags { get; set; }

        public int CompareTo(object obj)
        {
            if (obj == this)
                return 0;

            var item = obj as SortableTags;
            if (item != null)
            {
                if (Tags == item.Tags)
                    return 0;

                // Sorting first makes the result independent of the order in which the tags were
                // supplied.
                var thisAsc = Tags.OrderBy(t => t.SortName).GetEnumerator();
                var otherAsc = item.Tags.OrderBy(t => t.SortName).GetEnumerator();
                while (thisAsc.MoveNext() && otherAsc.MoveNext())
                {
                    var tag1 = thisAsc.Current;
                    var tag2 = otherAsc.Current;
                    if (!tag1.Equals(tag2))
                        return tag1.SortName.CompareTo(tag2.SortName);
                }
                // The sets are equal up to the shorter length. For example, {a, b} against {a, b,
                // c} gives 2.CompareTo(3) = -1.
                return Tags.Count().CompareTo(item.Tags.Count());
            }

            // Anything that is not a SortableTags, null included, sorts after this one.
            return -1;
        }
    }

    public class Tag
    {
        public virtual string Guid
        {
            get { return _Guid; }
            set { _Guid = value; }
        }
        private string _Guid = System.Guid.NewGuid().ToString();

        private string _Name;
        public Tag(string name)
        {
            _Name = name;
        }

        public string Name
        {
            get { return _Name; }
        }

        public LogicalString SortName { get { return new LogicalString { String = Name }; } }

        public override bool Equals(object obj)
        {
            return obj is Tag && Name == (obj as Tag).Name;
        }

        /// <summary>
        /// Hashes Name to stay consistent with Equals. Guid and Color play no part in equality.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        public Color Color 
        {
            get { return Colors.AliceBlue; }
        }
    }
}
