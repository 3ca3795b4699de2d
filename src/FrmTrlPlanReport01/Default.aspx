<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="UI.TrlPlanReports.Web.FrmTrlPlanReport01.Default" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /></head>
<body>
    <form id="form1" runat="server">
        <asp:Panel ID="pnlSearch" runat="server">
            <h3><asp:Label ID="lblRptTitle" runat="server" /></h3>
            年度：<asp:DropDownList ID="ddlTrlYear" runat="server" />
            <asp:Button ID="btnExport" runat="server" Text="匯出Excel" OnClick="btnExport_Click" />
        </asp:Panel>
        <input type="hidden" id="hdfDownloadToken" runat="server" />
        <input type="hidden" id="hdfMenuID" runat="server" />
    </form>
</body>
</html>
