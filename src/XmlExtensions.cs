/*
 * Extension methods that read typed values from XmlElement attributes and write typed attributes
 * with XmlWriter. Each reader returns a fallback instead of throwing: false or a given default for
 * booleans, zero for numbers, and default(T) for enums. Numbers are parsed with the invariant
 * culture, so a file reads the same under any locale.
 */
using System;
using System.Xml;
using System.Windows;
using TALDEZA.TaldeTro.Configuration;
using System.Xml.XPath;
using System.Globalization;
using TALDEZA.TaldeTro.Tags;

namespace TALDEZA.TaldeTro
{
    static class XmlExtensions
    {
        public static string GetElementText(this XmlElement el, string path)
        {
            XmlElement found = el.SelectSingleNode(path) as XmlElement;
            // A path that matches nothing, or matches a node that is not an element, gives an
            // empty string.
            if (found == null) return "";
            return found.InnerText;
        }

        public static bool GetAttributeBool(this XmlElement el, string attributeName, bool def)
        {
            bool ret;
            // bool.TryParse accepts "True" or "false" in any letter case; a missing attribute is
            // an empty string and falls back to def.
            if (bool.TryParse(el.GetAttribute(attributeName), out ret))
                return ret;
            return def;
        }

        public static bool GetAttributeBool(this XmlElement el, string attributeName)
        {
            return el.GetAttributeBool(attributeName, false);
        }

        public static UInt64 GetAttributeUlong(this XmlElement el, string attributeName)
        {
            try
            {
                // Missing, malformed or out-of-range text such as "-1" or "1.5" throws, is caught,
                // and reads as 0.
                return UInt64.Parse(el.GetAttribute(attributeName), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static int GetAttributeInt(this XmlElement el, string attributeName)
        {
            try
            {
                return int.Parse(el.GetAttribute(attributeName), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static double GetAttributeDouble(this XmlElement el, string attributeName)
        {
            try
            {
                return double.Parse(el.GetAttribute(attributeName), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static T GetAttributeEnum<T>(this XmlElement el, string attributeName)
        {
            try
            {
                var vs = el.GetAttribute(attributeName);
                // Enum.Parse here is case-sensitive; an unknown name throws, is swallowed, and
                // yields default(T).
                if (!string.IsNullOrEmpty(vs)) return (T)Enum.Parse(typeof(T), vs);
            }
            catch (Exception)
            {
            }
            return default(T);
        }

        public static void SetAttribute<T>(this XmlWriter writer, string attributeName, T value)
        {
            // A null value, including a nullable with no value, writes no attribute; otherwise
            // WriteValue formats it as XML typed data, e.g. true as "true".
            if (value != null)
            {
                writer.WriteStartAttribute(attributeName);
                writer.WriteValue(value);
                writer.WriteEndAttribute();
            }
        }

        public static void SetAttributeEnum(this XmlWriter writer, string attributeName, Object value)
        {
            // value must not be null; its ToString gives the enum member name.
            writer.WriteAttributeString(attributeName, value.ToString());
        }

    }

}
