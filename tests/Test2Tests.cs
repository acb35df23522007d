using System.Net;
using System.Net.Http;
using Xunit;

/// <summary>
/// The tests share one Scene and run in name order, so A_ runs before any test has loaded the goods
/// list; its check depends on that.
/// </summary>
[TestCaseOrderer("ByName", "tests")]
public class Test2Tests : IClassFixture<Scene>
{
    readonly Scene scene;

    public Test2Tests(Scene scene)
    {
        this.scene = scene;
    }

    [Fact]
    public void A_BuyBeforeGoodsListAsksForTheList()
    {
        string log = scene.Type("buy\n");

        Assert.Contains("Please GetGoodsList .......", log);
        Assert.DoesNotContain("buy  -->", log);
    }

    [Fact]
    public void RegisterReachesDoRegisterCallback()
    {
        Assert.Matches(@"DoRegisterCallback\(\) account : user_\w+", scene.Type("Register\n"));
    }

    [Fact]
    public void GetGoodsListKeepsTheGoodsAndLogsThemOnTheNextPress()
    {
        string log = scene.Type("GetGoodsList\nGetGoodsList\n");

        Assert.Equal("黄金", scene.Test2.GetGoodsInfo("185").goodsName);
        Assert.Equal("185", scene.Test2.GetGoodsId("1"));
        Assert.Contains("goodsId : 185 goodsName: 黄金  goodsNumber: 10 goodsPrice: 100 goodsRegisterId: 1", log);
    }

    [Fact]
    public void LoginLogsTheSessionAndFailsWithTheServersReason()
    {
        // Each X,Y=TEXT line replaces the text of the field at that point before the next Login
        // press, so each press tries the next set of field values.
        string log = scene.Type("Login\n30,800=wrong\nLogin\n30,800=<password>\n30,600=\nLogin\n30,600=test_user\n");

        Assert.Contains("URL : https://s2.agent.example/hgagent/account/login", log);
        Assert.Matches(@"sessionId : \w+\nserverIp : 127\.0\.0\.1", log);
        Assert.Contains("CALL_BACK_TYPE :  LOGIN_FAIL\nCALL_BACK_TYPE :  密码错误", log);
        Assert.Contains("CALL_BACK_TYPE :  LOGIN_FAIL\nCALL_BACK_TYPE :  参数不完整", log);
    }

    [Fact]
    public void UnpaidBuyChecksNoOrder()
    {
        string log = scene.Type("GetGoodsList\nbuy\n");

        Assert.Contains("Buy : the purchase was not paid", log);
        Assert.DoesNotContain("checkOrderStatus", log);
    }

    [Fact]
    public void PaidBuyChecksTheOrder()
    {
        // The goods list must be loaded first, or buy only asks for the list, as the A_ test
        // shows.
        scene.Type("GetGoodsList\n");

        iPayPlugin.AnswerPaid("order-paid-1");
        Assert.Contains("OREDER_STATUS_TYPE : COMPLETED", scene.Type("buy\n"));

        iPayPlugin.AnswerPaid("order-pending-1");
        Assert.Contains("OREDER_STATUS_TYPE : ORDER_EXIST_BUT_NOT_ADD_MONEY", scene.Type("buy\n"));

        iPayPlugin.AnswerPaid("order-unknown");
        Assert.Contains("CALL_BACK_TYPE :  CHECK_ORDER_STATUS_FAIL\nCALL_BACK_TYPE :  订单验证失败", scene.Type("buy\n"));
    }

    [Fact]
    public void NoAnswerFailsWithTheNetworkError()
    {
        // A proxy on a free port has no listener, so every request fails as a network error. The
        // finally block points the proxy back at the scene's server so later tests can still reach
        // it.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + Scene.FreePort());
        try
        {
            Assert.Contains("CALL_BACK_TYPE :  GET_GOODS_LIST_FAIL\nCALL_BACK_TYPE :  请检查网络", scene.Type("GetGoodsList\n"));
        }
        finally
        {
            HttpClient.DefaultProxy = new WebProxy(scene.ServerUrl);
        }
    }
}
