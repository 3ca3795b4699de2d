/*
 * Tests the travel-plan report page over HTTP against a local site, with a database it fills
 * directly. One cookie container is shared by all requests of a test, so the sign-in made by Open
 * carries into Export's post-back, and the download cookie can be read afterwards. Export depends
 * on Open: it takes the page's hidden fields from Open's HTML and posts them back with the year
 * and export button. The export test writes fixture plans, members and budget sets, then reads the
 * returned workbook with NPOI and compares chosen columns row by row.
 */
using System.Net;
using System.Text.RegularExpressions;
using MySqlConnector;
using NPOI.HSSF.UserModel;
using Xunit;

public class ReportPageTests
{
    const string Site = "http://127.0.0.1:8080";
    /// <summary>
    /// Western year less 1911, as in basePage.DefYear, so the test can predict which year option
    /// the page marks selected.
    /// </summary>
    static readonly int DefYear = DateTime.Now.Year - 1911;
    /// <summary>
    /// Holds the sign-in session between requests, and the hdfDownloadToken cookie that the export
    /// test checks.
    /// </summary>
    readonly CookieContainer cookies = new CookieContainer();
    readonly HttpClient client;

    public ReportPageTests()
    {
        client = new HttpClient(new HttpClientHandler { CookieContainer = cookies });
    }

    // Signs in through the stand-in and opens the page of the menu.
    async Task<string> Open(int userNo, string menuID)
    {
        // Escaped so the page's own ? and = stay inside the ReturnUrl value and are not read as
        // Login.aspx parameters.
        string page = Uri.EscapeDataString("/src/FrmTrlPlanReport01/Default.aspx?MenuID=" + menuID);
        return await client.GetStringAsync($"{Site}/stubs/Login.aspx?UserNo={userNo}&ReturnUrl={page}");
    }

    [Fact]
    public async Task OpeningThePageChecksRightsAndShowsTitleAndYear()
    {
        string abroad = await Open(1, "TRL0101");
        Assert.Contains("出國計畫執行情形報告表", abroad);
        Assert.Contains($"<option selected=\"selected\" value=\"{DefYear}\">", abroad);

        string mainland = await Open(1, "TRL0102");
        Assert.Contains("赴大陸計畫執行情形報告表", mainland);
        Assert.Contains($"<option selected=\"selected\" value=\"{DefYear}\">", mainland);

        // User 2 must get the denial text and no form, so no search controls are rendered.
        string denied = await Open(2, "TRL0101");
        Assert.Contains("您沒有權限進入此單元。", denied);
        Assert.DoesNotContain("<form", denied);
    }

    static void Execute(string sql)
    {
        using var conn = new MySqlConnection("Server=localhost;Database=trlplan;User ID=trlplan;Password=trlplan");
        conn.Open();
        new MySqlCommand(sql, conn).ExecuteNonQuery();
    }

    // Opens the page, posts it back with the year and btnExport, and returns the response.
    async Task<HttpResponseMessage> Export(int year)
    {
        string html = await Open(1, "TRL0101");
        // Copies each hidden field whose name starts with two underscores, such as __VIEWSTATE.
        // The pattern needs name, id and value in that order.
        var form = Regex.Matches(html, "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"")
            .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        form["ddlTrlYear"] = year.ToString();
        form["btnExport"] = "匯出Excel";
        // Expected back as a cookie of the same name.
        form["hdfDownloadToken"] = "token42";
        form["hdfMenuID"] = "TRL0101";
        return await client.PostAsync(Site + "/src/FrmTrlPlanReport01/Default.aspx?MenuID=TRL0101", new FormUrlEncodedContent(form));
    }

    static List<string[]> ReadSheet(Stream xls)
    {
        var sheet = new HSSFWorkbook(xls).GetSheetAt(0);
        var rows = new List<string[]>();
        // LastRowNum is the index of the last row, so <= includes it. Row 0 is the header.
        for (int r = 0; r <= sheet.LastRowNum; r++)
        {
            var row = sheet.GetRow(r);
            // Each cell is read as a string because ShowExcel writes every value as text.
            rows.Add(Enumerable.Range(0, row.LastCellNum).Select(c => row.GetCell(c).StringCellValue).ToArray());
        }
        return rows;
    }

    [Fact]
    public async Task ExportWritesTheYearsPlansWithSubtotalsAndTotal()
    {
        // Last year gets the fixture. Two years back is emptied to test an export with no plans.
        int year = DefYear - 1, emptyYear = DefYear - 2;
        // Deleting first lets the test rerun. Plan 9004 has kind '2' and is absent from the
        // expected rows. Subtotals follow oulOutlayCode: A gives 100 and 40+30=70, B gives 200 and
        // 150, C gives 50+30=80 and 20+10=30. The total is 380 and 250.
        Execute($@"DELETE FROM trlPlan WHERE acmYear IN ({year}, {emptyYear});
            DELETE FROM trlMember WHERE plnTrlAppCode >= 9001; DELETE FROM trlBudgetSet WHERE plnTrlAppCode >= 9001;
            INSERT INTO trlPlan VALUES
              (9001, {year}, '1', 'W1', '計畫一', 'A', '國外旅費', 'PA', 100, '1,3', '考察甲', '2023-05-01', '2023-05-10', '日本', '東京', NULL),
              (9002, {year}, '1', 'W1', '計畫一', 'B', '大陸旅費', 'PB', 200, '2', '開會乙', '2023-07-01', '2023-07-03', '美國', '紐約', 'M-1'),
              (9003, {year}, '1', 'W2', '計畫二', 'C', '國外旅費', 'PC', 50, '4', '研究丙', '2023-09-01', '2023-09-02', '法國', '巴黎', NULL),
              (9004, {year}, '2', 'W2', '計畫二', 'A', '大陸旅費', 'PD', 999, '2', '開會丁', '2023-09-01', '2023-09-02', '中國', '上海', NULL),
              (9005, {year}, '1', 'W2', '計畫二', 'C', '國外旅費', 'PE', 30, '5', '其他戊', '2023-10-01', '2023-10-02', '德國', '柏林', NULL);
            INSERT INTO trlMember VALUES
              (9001, '資訊處', '科長', '王大明', '1', 40, NULL, '2023-06-01', 3, 2, 1, 0, NULL, NULL),
              (9001, '資訊處', '科員', '李小華', '0', 30, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
              (9002, '秘書處', '專員', '陳一', '1', 150, '尚未返國', NULL, NULL, NULL, NULL, NULL, NULL, '公務繁忙'),
              (9003, '人事處', '處長', '林二', '1', 20, NULL, '2024-01-02', 1, 1, 0, 0, NULL, NULL),
              (9004, '人事處', '科員', '張三', '1', 999, NULL, '2024-01-02', 9, 9, 9, 9, NULL, NULL),
              (9005, '主計處', '科員', '趙四', '0', 10, '未報告', NULL, NULL, NULL, NULL, NULL, NULL, NULL);
            INSERT INTO trlBudgetSet VALUES (9002, 'PY'), (9002, 'PX');");

        var response = await Export(year);
        // ShowExcel escapes the file name with Uri.EscapeDataString, so it is unescaped before
        // comparing.
        Assert.Equal("出國計畫執行情形報告表.xls", Uri.UnescapeDataString(response.Content.Headers.ContentDisposition.FileName));
        // Present only because the export response keeps cookies appended before it.
        Assert.Equal("token42", cookies.GetCookies(new Uri(Site))["hdfDownloadToken"].Value);
        var rows = ReadSheet(await response.Content.ReadAsStreamAsync());

        Assert.Equal("年度別,工作計畫,用途別科目,預算金額,決算金額,出國類別,出國計畫名稱,起迄日期,國家,城市,服務單位,姓名,"
            + "提出年,提出月,提出日,建議項數,已採行項數,未採行項數,研議中項數,備註,年度", string.Join(",", rows[0]));
        // 工作計畫, 預算金額 to 研議中項數, 提出年 to 提出日, 備註 and 年度 of each row
        var expected = new[]
        {
            $"W1\r\n計畫一|100|40|(1)考察,(3)訓練|1120501-1120510|112|6|1|3|2|1|0|PA|{year}",
            "W1\r\n計畫一||30|(1)考察,(3)訓練|1120501-1120510|與上員一同提出報告|||||||PA|",
            "小計|100|70||||||3|2|1|0||",
            "W1\r\n計畫一|200|150|(2)開會|1120701-1120703|尚未返國|||||||PB為主，不足數由PX、PY支應。\r\n變更核准文號：M-1，報告逾期原因：公務繁忙|",
            "小計|200|150||||||0|0|0|0||",
            "W2\r\n計畫二|50|20|(4)研究|1120901-1120902|113|1|2|1|1|0|0|PC|",
            "W2\r\n計畫二|30|10|(5)其他|1121001-1121002|未報告|||||||PE|",
            "小    計|80|30||||||1|1|0|0||",
            "合計|380|250||||||4|3|1|0||",
        };
        // Skips the header row and joins 14 chosen columns of each row with "|".
        Assert.Equal(expected, rows.Skip(1).Select(r => string.Join("|", r[1], r[3], r[4], r[5], r[7], r[12], r[13], r[14], r[15], r[16], r[17], r[18], r[19], r[20])));
        Assert.Equal($"{year}|W1\r\n計畫一|A\r\n國外旅費|日本|東京|示範機關\r\n資訊處\r\n科長|王大明|考察甲",
            string.Join("|", rows[1][0], rows[1][1], rows[1][2], rows[1][8], rows[1][9], rows[1][10], rows[1][11], rows[1][6]));

        var empty = ReadSheet(await (await Export(emptyYear)).Content.ReadAsStreamAsync());
        // With no plans the sheet holds only the 年度 column, with one row of the year.
        Assert.Equal(new[] { new[] { "年度" }, new[] { emptyYear.ToString() } }, empty);
    }
}
