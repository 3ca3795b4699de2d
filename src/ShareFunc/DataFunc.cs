using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ShareFunc
{
    public static class DataFunc
    {
        /// <summary>
        /// Puts the value of each TextBox and DropDownList in the container, nested ones too, under
        /// prefix + the ID without its type prefix, first letter lower-case: ddlTrlYear gives trlYear.
        /// </summary>
        public static void SetSearchValue(Dictionary<string, string> searchValue, Control container, string prefix)
        {
            foreach (Control control in container.Controls)
            {
                string value = control is TextBox ? ((TextBox)control).Text
                    : control is DropDownList ? ((DropDownList)control).SelectedValue : null;
                if (value != null)
                    searchValue[prefix + char.ToLower(control.ID[3]) + control.ID.Substring(4)] = value;
                SetSearchValue(searchValue, control, prefix);
            }
        }
    }
}
