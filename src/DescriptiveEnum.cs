using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace TALDEZA.TaldeTro
{
	/// <summary>
	/// Mainly for use in UI - will enumerate the aliased string if it exists, or the enum value otherwise.
	/// </summary>
	public static class DescriptiveEnum
	{
		/// <summary>
		/// For an enum value, returns the first DescriptionAttribute text of its field, else
		/// ToString(). GetField returns null for a combined flags value that has no single named
		/// field, so that case throws.
		/// </summary>
		public static string GetDescription(this object value)
		{
			string desc = value.ToString();
			Type type = value.GetType();
			if (type.IsEnum)
			{
				object[] attributes = type.GetField(desc).GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (attributes != null && attributes.Length > 0)
				{
					desc = ((DescriptionAttribute)attributes[0]).Description;
				}
			}
			return desc;
		}

		/// <summary>
		/// Returns EnumValue items of label and value in Enum.GetValues order; a non-enum type
		/// gives an empty array.
		/// </summary>
		public static Array GetValues(Type enumType)
		{
			List<EnumValue> values = new List<EnumValue>();
			if (enumType.IsEnum)
			{
				foreach (var enumValue in Enum.GetValues(enumType))
				{
					values.Add(new EnumValue()
					{
						Label = GetDescription(enumValue),
						Value = enumValue,
					});
				}
			}
			return values.ToArray();
		}

	}
}
