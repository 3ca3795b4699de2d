namespace UI.TrlPlanReports.Web.FrmTrlPlanReport01
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Panel pnlSearch;
        protected global::System.Web.UI.WebControls.Label lblRptTitle;
        protected global::System.Web.UI.WebControls.DropDownList ddlTrlYear;
        protected global::System.Web.UI.WebControls.Button btnExport;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdfDownloadToken;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden hdfMenuID;
    }
}
