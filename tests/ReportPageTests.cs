using System.Net;
using System.Text.RegularExpressions;
using MySqlConnector;
using NPOI.HSSF.UserModel;
using Xunit;

public class ReportPageTests
{
    const string Site = "http://127.0.0.1:8080";
    static readonly int DefYear = DateTime.Now.Year - 1911;
    readonly CookieContainer cookies = new CookieContainer();
    readonly HttpClient client;

    public ReportPageTests()
    {
        client = new HttpClient(new HttpClientHandler { CookieContainer = cookies });
    }

    // Signs in through the stand-in and opens the page of the menu.
    async Task<string> Open(int userNo, string menuID)
    {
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

        string denied = await Open(2, "TRL0101");
        Assert.Contains("您沒有權限進入此單元。", denied);
        Assert.DoesNotContain("<form", denied);
    }
}
