using System;

namespace DB.Base.BIZ
{
    public class BaseBiz
    {
        /// <summary>
        /// A Western date to the Minguo date with slashes: 2023-05-01 gives 112/05/01; "" for no date.
        /// </summary>
        public static string WDateToCDate(string date)
        {
            DateTime value;
            if (!DateTime.TryParse(date, out value))
                return "";
            return string.Format("{0}/{1:MM}/{1:dd}", value.Year - 1911, value);
        }
    }
}
