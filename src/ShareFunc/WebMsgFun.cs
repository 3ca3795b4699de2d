using System.Web;

namespace ShareFunc
{
    public static class WebMsgFun
    {
        /// <summary>
        /// Writes a script that alerts the message straight into the response.
        /// </summary>
        public static void Show(string message)
        {
            HttpContext.Current.Response.Write("<script>alert('" + HttpUtility.JavaScriptStringEncode(message) + "');</script>");
        }
    }
}
