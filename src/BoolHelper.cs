/*
 * Extension reading an object as a bool: boxed true gives true; null, false or any other type
 * gives false.
 */
namespace TALDEZA.TaldeTro
{
    internal static class BoolHelper
    {
        public static bool GetBool(this object value)
        {
            if (value is bool)
                return (bool)value;
            if (value is bool?)
            {
                bool? boolValue = (bool?)value;
                return boolValue == true;
            }
            return false;
        }
    }
}
