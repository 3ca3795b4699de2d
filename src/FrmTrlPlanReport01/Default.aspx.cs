/*
 * Builds an Excel export of travel-plan execution for one year. Page_Load checks menu permission
 * and reads the trlKind and rptflag menu modes into fields, and Page_PreRender refills the year
 * list. btnExport_Click gathers the search values, loads that year's rows and passes them to
 * Export_Report_Data. Export_Report_Data turns them into a 20-column sheet with subtotal rows per
 * outlay code and a grand-total row. The six running sums are kept as List<double> through
 * ReportFun.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DB.Base.BIZ;
using DB.TrlPlanReports.DAT;
using ShareFunc;
using ToolsFun;

namespace UI.TrlPlanReports.Web.FrmTrlPlanReport01
{
    public partial class Default : Core.BaseForm.basePage
    {
        /// <summary>
        /// Both fields are filled in Page_Load on every request, so btnExport_Click can use them
        /// only because Page_Load runs earlier in the same request.
        /// </summary>
        private string trlKind = "";
        private string rptflag = "";

        /// <summary>
        /// PreRender runs after event handlers, so btnExport_Click reads the posted year before
        /// BindShowData rebinds the list and reselects DefYear.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            BindShowData();
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            string menu_id = Request.QueryString["MenuID"];
            // A missing or unconvertible session value gives user number 0.
            Int16 user_no = ShareFunc.DBConvert.ToShort(Session["default_UserSysNo"], 0);
            using (ShareTable.DAO.sysMenuBaseDAO sysMenuBaseDao = new ShareTable.DAO.sysMenuBaseDAO())
            {
                // An empty Mod result means no permission; Response.End below then stops the page.
                this.Mod = sysMenuBaseDao.checkMenu(menu_id, user_no);
                trlKind = sysMenuBaseDao.getMenuMode(menu_id, "trlKind");
                rptflag = sysMenuBaseDao.getMenuMode(menu_id, "rptflag");
            }
            if (string.IsNullOrWhiteSpace(this.Mod))
            {
                WebMsgFun.Show("您沒有權限進入此單元。");
                Response.End();
            }

            hdfMenuID.Value = menu_id;

            // Only "1" gives the overseas title; any other value, including empty, gives the
            // mainland title.
            if (trlKind == "1")
            {
                lblRptTitle.Text = "出國計畫執行情形報告表";
            }
            else
            {
                lblRptTitle.Text = "赴大陸計畫執行情形報告表";
            }

        }

        /// <summary>
        /// 繫結頁面資料
        /// </summary>
        private void BindShowData()
        {
            // 填入年度
            ShareFunc.BindDataFunc.BindYearDDL(this.ddlTrlYear, this.DefYear, 3);
            // DataBind runs before the selection is set so that the DefYear item exists when
            // SelectedValue is assigned.
            ddlTrlYear.DataBind();
            ddlTrlYear.SelectedValue = this.DefYear.ToString();

        }

        /// <summary>
        /// 匯出excel
        /// </summary>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            // The filter values come from the pnlSearch controls, and trlKind is then replaced
            // with the menu mode rather than any value posted with the form.
            ShareFunc.DataFunc.SetSearchValue(this.SearchValue, this.pnlSearch, "");
            if (this.SearchValue.ContainsKey("trlKind"))
                this.SearchValue.Remove("trlKind");
            this.SearchValue.Add("trlKind", trlKind);

            string year = ddlTrlYear.SelectedValue;
            // A year that doesn't convert becomes 0 and is passed on as 0.
            DataTable dt = GetReport_Data(ShareFunc.DBConvert.ToInt(year, 0));
            DataTable dtNew = new DataTable();

            DataColumn year_col = new DataColumn();
            year_col.ColumnName = "年度";

            // The year column is added last, and only the first row gets the year value.
            if (dt.Rows.Count > 0)
            {
                dtNew = Export_Report_Data(dt);

                dtNew.Columns.Add(year_col);
                dtNew.Rows[0]["年度"] = year;
            }
            else
            {
                // With no data, the sheet has just the year column and one row holding the year.
                dtNew.Columns.Add(year_col);

                DataRow newRow = dtNew.NewRow();
                dtNew.Rows.Add(newRow);
                dtNew.Rows[0]["年度"] = year;
            }
            
            // The hidden field's token is sent back as a cookie in the same response as the file.
            Response.AppendCookie(new HttpCookie("hdfDownloadToken", this.hdfDownloadToken.Value));

            ExcelHelper.ShowExcelObj.ShowExcel(dtNew, rptflag + ".xls");
        }

        /// <summary>
        /// 取得列印報表用的資料
        /// </summary>
        private DataTable GetReport_Data(int TrlYear)
        {
            TrlPlanReport01 objTrlPlanReport01 = new TrlPlanReport01();

            DataTable dt = objTrlPlanReport01.SelectData(this.SearchValue, TrlYear);

            return dt;
        }

        /// <summary>
        /// Maps each trip-kind code to its name; when a code repeats, the first name read is kept.
        /// </summary>
        private Dictionary<string, string> GetTrlKind_Data()
        {
            TrlPlanReport01 objTrlPlanReport01 = new TrlPlanReport01();

            DataTable dt = objTrlPlanReport01.SelectTrlKindData();

            Dictionary<string, string> dicTrlKind = new Dictionary<string, string>();

            for (int i = 0; i <= dt.Rows.Count - 1; i++)
            {
                string codTrlKindCode = dt.Rows[i]["codTrlKindCode"].ToString();
                string codTrlKindName = dt.Rows[i]["codTrlKindName"].ToString();

                if (!dicTrlKind.ContainsKey(codTrlKindCode))
                {
                    dicTrlKind.Add(codTrlKindCode, codTrlKindName);
                }
            }

            return dicTrlKind;
        }

        private DataTable GetTrlBudgetSet_Data(int plnTrlAppCode)
        {
            TrlPlanReport01 objTrlPlanReport01 = new TrlPlanReport01();

            DataTable dt = objTrlPlanReport01.SelectTrlBudgetSetData(plnTrlAppCode);

            return dt;
        }

        /// <summary>
        /// A comma list such as "1,3" becomes "(1)name1,(3)name3". Each code is looked up by
        /// indexer, so a code missing from the dictionary throws KeyNotFoundException.
        /// </summary>
        private string GetTrlKindName(string codTrlKindCode, Dictionary<string, string> data)
        {
            string TrlKindName = "";

            string[] resultCode = codTrlKindCode.Split(',');

            for (int i = 0; i <= resultCode.Length - 1; i++)
            {
                TrlKindName += "(" + resultCode[i] + ")" + data[resultCode[i]];

                if (i != resultCode.Length - 1)
                {
                    TrlKindName += ",";
                }
            }

            return TrlKindName;
        }

        /// <summary>
        /// Rows must arrive ordered by oulOutlayCode and, within it, by codPrjNo, because both
        /// subtotals and budget display work only on runs of consecutive rows.
        /// </summary>
        private DataTable Export_Report_Data(DataTable Data)
        {
            DataTable dt = new DataTable();
            List<string> explain = new List<string>() 
            { 
                "年度別", "工作計畫", "用途別科目", "預算金額", "決算金額", "出國類別", "出國計畫名稱",
                "起迄日期", "國家", "城市", "服務單位", "姓名", "提出年", "提出月", "提出日", "建議項數", 
                "已採行項數", "未採行項數", "研議中項數", "備註"
            };

            for (int i = 0; i <= explain.Count - 1; i++)
            {
                DataColumn column = new DataColumn(); 
                column.ColumnName = explain[i];
                dt.Columns.Add(column);
            }

            // The order of these six titles fixes the sum indexes: 0 budget, 1 final amount, 2
            // recommended, 3 adopted, 4 not adopted, 5 under discussion.
            List<string> title = new List<string>();
            title.Add("預算金額");
            title.Add("決算金額");
            title.Add("建議項數");
            title.Add("已採行項數");
            title.Add("未採行項數");
            title.Add("研議中項數");

            ReportFun objReportFun = new ReportFun();

            string prjNo = "";
            string oulOutlayCode_Prev = "";
            List<double> Data_Sum = objReportFun.Init_Data(title);
            List<double> Data_TotalSum = objReportFun.Init_Data(title);
            // Starts at -1 so that after the first data row it is 0, the index of that row in dt;
            // subtotal rows add to it as well.
            int countTmp_Total = -1;

            Dictionary<string, int> dicSum = new Dictionary<string, int>();

            Dictionary<string, string> dicTrlKind = GetTrlKind_Data();
    
            for (int i = 0; i <= Data.Rows.Count - 1; i++)
            {
                if (oulOutlayCode_Prev == "")
                {
                    oulOutlayCode_Prev = Data.Rows[i]["oulOutlayCode"].ToString();
                }

                // When the outlay code changes, the previous group's subtotal is written before
                // the current row. For example, with codes A, A, B, a subtotal row is placed
                // between the second A and the B.
                if (oulOutlayCode_Prev != Data.Rows[i]["oulOutlayCode"].ToString())
                {
                    DataRow newRow = dt.NewRow();
                    newRow["工作計畫"] = "小計";
                    newRow = Update_Sum_Data(newRow, Data_Sum);
                    dt.Rows.Add(newRow);

                    countTmp_Total++;

                    oulOutlayCode_Prev = Data.Rows[i]["oulOutlayCode"].ToString();

                    // Reset_Data returns a new zero-filled list, so only the group sum restarts;
                    // Data_TotalSum keeps accumulating.
                    Data_Sum = objReportFun.Reset_Data(Data_Sum);

                }

                DataRow newrow = dt.NewRow();

                newrow["年度別"] = Data.Rows[i]["acmYear"].ToString();
                
                string plnAliasNo = Data.Rows[i]["plnAliasNo"].ToString();
                string plnPlanName = Data.Rows[i]["plnPlanName"].ToString();
                newrow["工作計畫"] = plnAliasNo + "\r\n" + plnPlanName;

                string oulOutlayCode = Data.Rows[i]["oulOutlayCode"].ToString();
                string oulOutlayName = Data.Rows[i]["oulOutlayName"].ToString();
                newrow["用途別科目"] = oulOutlayCode + "\r\n" + oulOutlayName;

                // prjNo still holds the previous row's project here; it is captured before the
                // check below overwrites it.
                string prjNo_Prev = prjNo;

                // The budget is shown and summed only on the first row of each run of equal
                // codPrjNo. For projects P, P, Q, rows 1 and 3 carry the budget. prjNo is not
                // cleared at an outlay-group change, so a new group that starts with the same
                // project shows no budget.
                if (prjNo == "" || prjNo != Data.Rows[i]["codPrjNo"].ToString())
                {
                    prjNo = Data.Rows[i]["codPrjNo"].ToString();
                    newrow["預算金額"] = Data.Rows[i]["bgtMoney"].ToString();
                    Data_Sum[0] += StrFun.atof(Data.Rows[i]["bgtMoney"].ToString());
                    Data_TotalSum[0] += StrFun.atof(Data.Rows[i]["bgtMoney"].ToString());
                }

                newrow["決算金額"] = Data.Rows[i]["acpMoney"].ToString();
                newrow["出國類別"] = GetTrlKindName(Data.Rows[i]["codTrlKindCode"].ToString(), dicTrlKind);
                newrow["出國計畫名稱"] = Data.Rows[i]["plnTrlAppName"].ToString();

                string SDate = BaseBiz.WDateToCDate(Data.Rows[i]["appTrlSDate"].ToString());
                string EDate = BaseBiz.WDateToCDate(Data.Rows[i]["appTrlEDate"].ToString());
                // Slashes are removed from both converted dates, which are then joined with a
                // dash.
                newrow["起迄日期"] = SDate.Replace("/", "") + "-" + EDate.Replace("/", "");

                newrow["國家"] = Data.Rows[i]["appTrlCountry"].ToString();
                newrow["城市"] = Data.Rows[i]["appTrlCity"].ToString();

                string ctmUnitName = Data.Rows[i]["ctmUnitName"].ToString();
                string ctmUserTitle = Data.Rows[i]["ctmUserTitle"].ToString();

                newrow["服務單位"] = "示範機關\r\n" + ctmUnitName + "\r\n" + ctmUserTitle;
                newrow["姓名"] = Data.Rows[i]["ctmUserName"].ToString();

                string ptdTrlCause = Data.Rows[i]["ptdTrlCause"].ToString();
                string ptdTrlRPTDate = Data.Rows[i]["ptdTrlRPTDate"].ToString();
                string ptdTrlRPTDate_Year = Data.Rows[i]["ptdTrlRPTDate_Year"].ToString();
                string ptdTrlRPTDate_Month = Data.Rows[i]["ptdTrlRPTDate_Month"].ToString();
                string ptdTrlRPTDate_Day = Data.Rows[i]["ptdTrlRPTDate_Day"].ToString();
                string ctmDelegateFlag = Data.Rows[i]["ctmDelegateFlag"].ToString();

                // Fills the 提出年 column. A report date with delegate flag "1" gives the year, month
                // and day. With no report date, the cause text goes into the year column, unless
                // the row is a non-delegate row of the same project as the row above.
                if (!string.IsNullOrEmpty(ptdTrlRPTDate))
                {
                    if (ctmDelegateFlag == "1")
                    {
                        int RPT_Year = ToolsFun.StrFun.atoi(ptdTrlRPTDate_Year);
                        // The year is shifted by 1911, for example 2023 becomes 112.
                        newrow["提出年"] = (RPT_Year - 1911);
                        newrow["提出月"] = ptdTrlRPTDate_Month;
                        newrow["提出日"] = ptdTrlRPTDate_Day;
                    }
                    else
                    {
                        // prjNo_Prev holds the codPrjNo of the row above, so only a later member
                        // of the same project reported with the member above.
                        if (prjNo_Prev == Data.Rows[i]["codPrjNo"].ToString())
                        {
                            newrow["提出年"] = "與上員一同提出報告";
                        }
                    }
                }
                else
                {
                    if (ctmDelegateFlag == "1")
                    {
                        // Without a report date, the cause text takes the place of the year.
                        newrow["提出年"] = ptdTrlCause;
                    }
                    else
                    {
                        if (prjNo_Prev == Data.Rows[i]["codPrjNo"].ToString())
                        {
                            newrow["提出年"] = "與上員一同提出報告";
                        }
                        else
                        {
                            newrow["提出年"] = ptdTrlCause;
                        }
                    }
                }

                // Only rows with delegate flag "1" count toward the four item sums. Their values
                // are summed even when no report date exists, although the cells then stay blank.
                if (ctmDelegateFlag == "1")
                {
                    if (!string.IsNullOrEmpty(ptdTrlRPTDate))
                    {
                        newrow["建議項數"] = Data.Rows[i]["ptdTrlRecomItem"].ToString();
                        newrow["已採行項數"] = Data.Rows[i]["ptdTrlAdoptionItem"].ToString();
                        newrow["未採行項數"] = Data.Rows[i]["ptdTrlNoAdoptionItem"].ToString();
                        newrow["研議中項數"] = Data.Rows[i]["ptdTrlDiscussItem"].ToString();
                    }

                    Data_Sum[2] += StrFun.atof(Data.Rows[i]["ptdTrlRecomItem"].ToString());
                    Data_TotalSum[2] += StrFun.atof(Data.Rows[i]["ptdTrlRecomItem"].ToString());

                    Data_Sum[3] += StrFun.atof(Data.Rows[i]["ptdTrlAdoptionItem"].ToString());
                    Data_TotalSum[3] += StrFun.atof(Data.Rows[i]["ptdTrlAdoptionItem"].ToString());

                    Data_Sum[4] += StrFun.atof(Data.Rows[i]["ptdTrlNoAdoptionItem"].ToString());
                    Data_TotalSum[4] += StrFun.atof(Data.Rows[i]["ptdTrlNoAdoptionItem"].ToString());

                    Data_Sum[5] += StrFun.atof(Data.Rows[i]["ptdTrlDiscussItem"].ToString());
                    Data_TotalSum[5] += StrFun.atof(Data.Rows[i]["ptdTrlDiscussItem"].ToString());
                }

                string ptdTrlMemo = Data.Rows[i]["ptdTrlMemo"].ToString();
                string codPrjNo = Data.Rows[i]["codPrjNo"].ToString();
                string plnTrlAppCode = Data.Rows[i]["plnTrlAppCode"].ToString();
                string plnModifyPrjNo = Data.Rows[i]["plnModifyPrjNo"].ToString();


                // One budget-split query runs per data row, keyed by the row's plnTrlAppCode.
                DataTable dtTmp = GetTrlBudgetSet_Data(ToolsFun.StrFun.atoi(plnTrlAppCode));

                string plnModifyPrjNo_TmpRPT = "";

                // The approval-number line is added only when a modification number exists.
                if (!string.IsNullOrEmpty(plnModifyPrjNo))
                {
                    plnModifyPrjNo_TmpRPT = "\r\n變更核准文號：" + plnModifyPrjNo;
                }

                string ptdOverdueCause = ShareFunc.DBConvert.ToConvert<string>(Data.Rows[i]["ptdOverdueCause"], "");

                if (dtTmp.Rows.Count > 0)
                {
                    string BudgetSplitPrjNo = "";

                    for (int ii = 0; ii <= dtTmp.Rows.Count - 1; ii++)
                    {
                        BudgetSplitPrjNo += dtTmp.Rows[ii]["codPrjNo"].ToString();

                        if (ii != dtTmp.Rows.Count - 1)
                        {
                            BudgetSplitPrjNo += "、";
                        }
                    }
                    // With split budgets, the note names codPrjNo as the main project and lists
                    // the others joined by "、" as covering the shortfall. The modification line
                    // and overdue cause follow.
                    newrow["備註"] = codPrjNo + "為主，不足數由" + BudgetSplitPrjNo + "支應。" + plnModifyPrjNo_TmpRPT + (string.IsNullOrEmpty(ptdOverdueCause) ? "" : "，報告逾期原因：" + ptdOverdueCause);
                }
                else
                {
                    string last_ptdTrlMemo = codPrjNo + plnModifyPrjNo_TmpRPT;
                    // The comma goes before the overdue cause only when the note already has text,
                    // so an empty note starts directly with the cause label.
                    last_ptdTrlMemo += (string.IsNullOrEmpty(ptdOverdueCause) ? "" : (string.IsNullOrEmpty(last_ptdTrlMemo) ? "" : "，") + "報告逾期原因：" + ptdOverdueCause);
                    newrow["備註"] = last_ptdTrlMemo;
                }
                
                // Counted before the Add, so after it countTmp_Total is the index of this row.
                countTmp_Total++;
                dt.Rows.Add(newrow);

                List<string> sum_title = new List<string>();

                sum_title.Add("0");
                sum_title.Add(Data.Rows[i]["acpMoney"].ToString());
                sum_title.Add("0");
                sum_title.Add("0");
                sum_title.Add("0");
                sum_title.Add("0");

                // sum_title carries only acpMoney, at index 1, so this call adds just the final
                // amount. Sum_Data changes Data_Sum in place and grows it, but only indexes 0 to 5
                // are read.
                Data_Sum = objReportFun.Sum_Data(Data_Sum, sum_title);
                Data_TotalSum = objReportFun.Sum_Data(Data_TotalSum, sum_title);

                // Records, for the current outlay code, the index of its latest row.
                if (!dicSum.ContainsKey(oulOutlayCode_Prev))
                {
                    dicSum.Add(oulOutlayCode_Prev, countTmp_Total);
                }
                else
                {
                    dicSum[oulOutlayCode_Prev] = countTmp_Total;
                }
            }

            // dicSum has entries once any data row was processed, so the last group's subtotal is
            // written only for non-empty input.
            if (dicSum.Count > 0)
            {
                DataRow newCountRow = dt.NewRow();
                newCountRow["工作計畫"] = "小    計";
                newCountRow = Update_Sum_Data(newCountRow, Data_Sum);
                dt.Rows.Add(newCountRow);

                countTmp_Total++;

                dicSum.Clear();

                Data_Sum = objReportFun.Reset_Data(Data_Sum);
            }

            // The grand-total row is always appended after the subtotals and takes its six values
            // from Data_TotalSum.
            DataRow newAllRow = dt.NewRow();
            newAllRow["工作計畫"] = "合計";
            newAllRow["預算金額"] = Data_TotalSum[0];
            newAllRow["決算金額"] = Data_TotalSum[1];
            newAllRow["建議項數"] = Data_TotalSum[2];
            newAllRow["已採行項數"] = Data_TotalSum[3];
            newAllRow["未採行項數"] = Data_TotalSum[4];
            newAllRow["研議中項數"] = Data_TotalSum[5];
            dt.Rows.Add(newAllRow);

            return dt;
        }

        /// <summary>
        /// Writes sums 0 to 5 into the six numeric columns in the index order fixed by the title
        /// list, and returns the same row.
        /// </summary>
        private DataRow Update_Sum_Data(DataRow row, List<double> money)
        {
            row["預算金額"] = money[0];
            row["決算金額"] = money[1];
            row["建議項數"] = money[2];
            row["已採行項數"] = money[3];
            row["未採行項數"] = money[4];
            row["研議中項數"] = money[5];

            return row;
        }
    }
}
