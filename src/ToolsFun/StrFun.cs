using System.Globalization;
using System.Text.RegularExpressions;

namespace ToolsFun
{
    public static class StrFun
    {
        /// <summary>
        /// The number at the start of the string; 0 when it is empty or holds no number.
        /// </summary>
        public static double atof(string value)
        {
            Match number = Regex.Match(value ?? "", @"^\s*[-+]?(\d+\.?\d*|\.\d+)");
            return number.Success ? double.Parse(number.Value, CultureInfo.InvariantCulture) : 0;
        }

        public static int atoi(string value)
        {
            return (int)atof(value);
        }
    }
}
