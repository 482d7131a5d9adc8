// Stand-in for TaldezaCommon's UniqueName: the first name of "base", "base{sep}2", "base{sep}3", ...
// that no item holds in the named property.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TALDEZA.Common
{
    public static class UniqueName
    {
        public static string Get<T>(string baseName, IEnumerable<T> items, string propertyName, string separator)
        {
            var property = typeof(T).GetProperty(propertyName);
            var taken = new HashSet<string>(items.Select(i => property.GetValue(i, null) as string).Where(n => n != null),
                StringComparer.OrdinalIgnoreCase);
            string name = baseName;
            for (int n = 2; taken.Contains(name); n++)
                name = baseName + separator + n;
            return name;
        }
    }
}
