using System;
using System.Collections.Generic;

namespace Core.BaseForm
{
    /// <summary>
    /// Base of the system's pages: the user's permission mode, the current year and the search values.
    /// </summary>
    public class basePage : System.Web.UI.Page
    {
        public string Mod { get; set; }

        /// <summary>
        /// The current year in the Minguo calendar (Western year less 1911).
        /// </summary>
        public int DefYear
        {
            get { return DateTime.Now.Year - 1911; }
        }

        public Dictionary<string, string> SearchValue { get; } = new Dictionary<string, string>();
    }
}
