/*
 * Reflection helpers that find the nearest type two objects share, list the writable public
 * properties of that type or of one object, and read a named property's value as a given type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TALDEZA.TaldeTro
{
    internal static class PropertyUtil
    {
        /// <summary>
        /// If both types are the same, that type is returned; if one derives from the other, the
        /// base is returned; otherwise the first of a's ancestors that also appears in b's chain
        /// wins, so two classes deriving from Shape yield Shape.
        /// </summary>
        private static Type GetCommonType(object a, object b)
        {
            var at = a.GetType();
            var bt = b.GetType();

                 if (at == bt)                 return a.GetType();
            else if (at.IsAssignableFrom(b.GetType())) return at;
            else if (bt.IsAssignableFrom(at)) return bt;
            else
            {
                var ats = new List<Type>();
                for (Type t = at; t != null; t = t.BaseType)
                {
                    ats.Add(t);
                }
                var bts = new List<Type>();
                for (Type t = bt; t != null; t = t.BaseType)
                {
                    bts.Add(t);
                }
                foreach (var atype in ats)
                {
                    foreach (var btype in bts)
                    {
                        if (atype == btype) return atype;
                    }
                }
            }
            return null;
        }
        
        public static IEnumerable<PropertyInfo> GetCommonProperties(object a, object b)
        {
            var common = GetCommonType(a, b);
            if (common != null)
            {
                // CanWrite is true for any set accessor, so properties with a private setter are
                // included.
                return common.GetProperties().Where(p => p.CanWrite);
            }
            return new List<PropertyInfo>();
        }


        public static IEnumerable<PropertyInfo> GetProperties(object a)
        {
            return a.GetType().GetProperties().Where(p => p.CanWrite);
        }
        /// <summary>
        /// Returns default(T) when o is null, the property is missing, or the value is not a T, so
        /// a boxed int read as long gives 0.
        /// </summary>
        public static T Get<T>(object o, String propertyName)
        {
            if (o != null)
            {
                var pi = o.GetType().GetProperty(propertyName);
                if (pi != null)
                {
                    var v = pi.GetValue(o, null);
                    if(v is T) return (T)v;
                }
            }
            return default(T);
        }
        
    }
}
