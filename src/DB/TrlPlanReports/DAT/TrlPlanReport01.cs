using System.Collections.Generic;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace DB.TrlPlanReports.DAT
{
    /// <summary>
    /// Reads the travel plans for the yearly report of plan execution.
    /// </summary>
    public class TrlPlanReport01
    {
        /// <summary>
        /// One row per traveller of each plan of the year and of searchValue["trlKind"], ordered by
        /// oulOutlayCode, then codPrjNo, as the report's subtotals need.
        /// </summary>
        public DataTable SelectData(Dictionary<string, string> searchValue, int trlYear)
        {
            return Query(@"SELECT *, IFNULL(YEAR(ptdTrlRPTDate), '') AS ptdTrlRPTDate_Year,
                    IFNULL(MONTH(ptdTrlRPTDate), '') AS ptdTrlRPTDate_Month, IFNULL(DAY(ptdTrlRPTDate), '') AS ptdTrlRPTDate_Day
                FROM trlPlan JOIN trlMember USING (plnTrlAppCode)
                WHERE acmYear = @p0 AND trlKind = @p1
                ORDER BY oulOutlayCode, codPrjNo, plnTrlAppCode, ctmDelegateFlag DESC",
                trlYear, searchValue["trlKind"]);
        }

        public DataTable SelectTrlKindData()
        {
            return Query("SELECT codTrlKindCode, codTrlKindName FROM codTrlKind");
        }

        /// <summary>
        /// The further projects that cover what the plan's own budget lacks.
        /// </summary>
        public DataTable SelectTrlBudgetSetData(int plnTrlAppCode)
        {
            return Query("SELECT codPrjNo FROM trlBudgetSet WHERE plnTrlAppCode = @p0 ORDER BY codPrjNo", plnTrlAppCode);
        }

        private DataTable Query(string sql, params object[] values)
        {
            DataTable dt = new DataTable();
            using (MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["DB"].ConnectionString))
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                new MySqlDataAdapter(cmd).Fill(dt);
            }
            return dt;
        }
    }
}
