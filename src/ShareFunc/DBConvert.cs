using System;

namespace ShareFunc
{
    public static class DBConvert
    {
        public static short ToShort(object value, short defaultValue)
        {
            return ToConvert(value, defaultValue);
        }

        public static int ToInt(object value, int defaultValue)
        {
            return ToConvert(value, defaultValue);
        }

        /// <summary>
        /// The value converted to T; defaultValue when it is null, DBNull or not convertible.
        /// </summary>
        public static T ToConvert<T>(object value, T defaultValue)
        {
            if (value == null || value is DBNull)
                return defaultValue;
            try
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
