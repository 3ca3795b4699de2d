<%@ Page Language="C#" %>
<%-- Stands in for the larger program's sign-in: it only says who the user is (Login.aspx?UserNo=1&ReturnUrl=...).
     The rights check against the database stays in force for every user. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Session["default_UserSysNo"] = Request.QueryString["UserNo"];
        Response.Redirect(Request.QueryString["ReturnUrl"]);
    }
</script>
