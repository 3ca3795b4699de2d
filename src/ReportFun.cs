using System.Collections.Generic;
using System.Web;

namespace UI.TrlPlanReports.Web
{
    public class ReportFun
    {
        /// <summary>
        /// Returns one zero per entry in col; only the count of col matters, so the six titles give
        /// six sums.
        /// </summary>
        public List<double> Init_Data(List<string> col)
        {
            List<double> Data = new List<double>(); 
            for (int i = 0; i <= col.Count - 1; i++)
            {
                Data.Add(0);
            }

            return Data;
        }

        public List<double> Update_Data(List<double> Data)
        {
            List<double> UpdateData = new List<double>();

            for (int i = 0; i <= Data.Count - 1; i++)
            {
                UpdateData.Add(0); 
                UpdateData[i] = Data[i];
            }

            return UpdateData;
        }

        /// <summary>
        /// Returns a new list of zeros as long as Data; Data itself is left unchanged.
        /// </summary>
        public List<double> Reset_Data(List<double> Data)
        {
            List<double> ResetData = new List<double>();

            for (int i = 0; i <= Data.Count - 1; i++)
            {
                ResetData.Add(0);
            }

            return ResetData;
        }

        public List<double> Sum_Data(List<double> Origin, List<string> Data)
        {
            // SumData is the same list as Origin, not a copy, so the caller's list is changed in
            // place and the return value is that same list.
            List<double> SumData = Origin;

            // The loop runs over Data's length, so Data must not have more entries than Origin or
            // Origin[i] throws.
            for (int i = 0; i <= Data.Count - 1; i++)
            {
                // Because SumData and Origin are the same list, each Add grows both; with six sums
                // and six entries in Data the list ends up twelve long, and only the first six are
                // ever read.
                SumData.Add(0);
                SumData[i] = Origin[i];
                SumData[i] += ToolsFun.StrFun.atof(Data[i]);
            }

            return SumData;
        }
    }
}
