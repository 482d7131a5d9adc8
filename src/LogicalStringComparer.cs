/*
 * Orders strings the way Util.StrCmpLogicalW does, which treats runs of digits as numbers. The
 * code offers this ordering in three forms: a generic comparer, a non-generic comparer that first
 * reads a named string property from each object through PropertyUtil, and a comparable wrapper.
 */
using System.Collections.Generic;
using System.Collections;

namespace TALDEZA.TaldeTro
{
    internal class LogicalStringComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return Util.StrCmpLogicalW(x, y);
        }
    }

    internal class LogicalStringPropertyComparer : IComparer
    {
        public string PropertyName { get; set; }

        public int Compare(object x, object y)
        {
            string xs = PropertyUtil.Get<string>(x, PropertyName);
            string ys = PropertyUtil.Get<string>(y, PropertyName);
            return Util.StrCmpLogicalW(xs, ys);
        }
    }

    public class LogicalString : System.IComparable
    {
        public string String { get; set; }
        public int CompareTo(object obj)
        {
            if (obj is LogicalString)
            {
                return Util.StrCmpLogicalW(String, (obj as LogicalString).String);
            }

            // Any object that is not a LogicalString, including null, sorts after this one.
            return -1;
        }
    }


}
