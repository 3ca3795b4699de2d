using System.Linq;
using System.Web.UI.WebControls;

namespace ShareFunc
{
    public static class BindDataFunc
    {
        /// <summary>
        /// Sets the years year-n to year+n as the list's data source; the caller's DataBind fills it.
        /// </summary>
        public static void BindYearDDL(DropDownList ddl, int year, int n)
        {
            ddl.DataSource = Enumerable.Range(year - n, 2 * n + 1);
        }
    }
}
