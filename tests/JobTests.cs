/*
 * Plays each job of the game through typed commands on the Start scene, which GameTest rebuilds
 * before every test, and checks the texts, sprites, dialogs and Player and Stock state that
 * ViewStock exposes. Most tests begin with NewGame and then drive the scene with Run commands such
 * as click, type, key, wait and show. Results are read back through TextOf, Shown, Tips and
 * reflection on ViewStock's private fields. Some tests set Player fields directly before a key Q
 * refresh so that a state is reached in one step. Calling Host.Start again in the middle of a test
 * checks what Continue restores.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test a job, played through the example's scene by the player's commands.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void StartScreenShowsAQuoteWithTheOpeningMusicAndReOpensTheRoles()
    {
        Assert.True(Shown("Start"));
        Assert.False(Shown("Stock"));
        Assert.EndsWith("。", TextOf("Start/Text"));
        Assert.Equal("开屏音乐-金钱", Bg.clip.name);
        Run("click Start/Re");
        Assert.False(Shown("Start"));
        Assert.True(Shown("SelectRole"));
        Run("click SelectRole/Role1");
        // The show command returns the scene's markers, so this checks that clicking a role marks
        // it as selected.
        Assert.Equal("SelectRole/Role1/Selection: (shown)", Run("show SelectRole"));
    }

    /// <summary>
    /// Each row gives the role number, job title, weekly income and expenses as GetNum prints them,
    /// the refresh interval in seconds and the refresh cost. Expenses are 80% of income in every
    /// row, for example 4000 of 5000. Role 1's 180 is the 3:00 countdown checked in the refresh
    /// test.
    /// </summary>
    [Theory]
    [InlineData(1, "毕业生", "5000", "4000", 180, "1000")]
    [InlineData(2, "主管", "1万", "8000", 120, "2000")]
    [InlineData(3, "经理", "2万", "1.60万", 60, "3000")]
    public void NewGameGivesTheRolesIncomeExpensesIntervalCostPortraitAndSevenStocks(int role, string job, string income, string pay, float cd, string cost)
    {
        NewGame(role);
        Assert.False(Shown("SelectRole"));
        Assert.Equal("职业:" + job, TextOf("Stock/RolePanel/Role1/Job"));
        Assert.Equal("周薪酬:" + income, TextOf("Stock/RolePanel/Role2/Salary"));
        Assert.Equal("周开销:" + pay, TextOf("Stock/RolePanel/Role2/Cost"));
        Assert.Equal("花费" + cost, TextOf("Stock/RolePanel/RefreshCostTip"));
        Assert.Equal("现金:1万", TextOf("Stock/RolePanel/Role2/CurrentGold"));
        Assert.Equal(cd, P.cd);
        Assert.Equal("Role" + role, SpriteOf("Stock/RolePanel/BG/RoleHead"));
        Transform rows = Host.Find("Stock/Node");
        // Only active rows are counted, so inactive children under Node do not add to the seven.
        Assert.Equal(7, Enumerable.Range(0, rows.childCount).Count(i => rows.GetChild(i).gameObject.activeSelf));
    }

    [Fact]
    public void ContinueBringsBackThePlayerDayPricesAndHeldStocks()
    {
        NewGame(3);
        // Renaming first gives a nickname that can be told apart from the default once the game is
        // restored.
        Run("click Stock/RolePanel/BG/Show", "type Stock/ShowRole/Image/InputField 老王", "click Stock/ShowRole/Change");
        Stock held = Buy("5");
        // The values captured after this free refresh are the ones Continue has to bring back.
        Run("key Q");
        string day = P.da;
        string time = TextOf("Stock/RolePanel/Role1/Time");
        double price = held.currentPrice;
        // Host.Start rebuilds the scene without the constructor's PlayerPrefs.DeleteAll, so
        // Start/Button continues from what this game saved.
        Host.Start();
        Run("click Start/Button");
        Assert.False(Shown("SelectRole"));
        Assert.Equal("老王", P.nickName);
        Assert.Equal(Job.Manager, P.job);
        Assert.Equal(day, P.da);
        Assert.Equal(time, TextOf("Stock/RolePanel/Role1/Time"));
        Stock back = StockNamed(held.nickName);
        Assert.Equal(5, back.count);
        // After loading, the stock's currentPrice minus its rosePrice has to equal the price
        // captured before the restart.
        Assert.Equal(price, back.currentPrice - back.rosePrice);
        Assert.Equal("5", TextOf(Row(held.nickName) + "/Count"));
    }

    [Fact]
    public void RefreshButtonChargesQIsFreeAndTheCountdownRefreshesByItself()
    {
        NewGame(1);
        // The game opens on 2017-12-06. The paid button and Q each move one day, and role 1 pays
        // 1000 for the button (10000 to 9000) while Q is free.
        Assert.Equal("2017年12月06日 星期三", TextOf("Stock/RolePanel/Role1/Time"));
        Run("click Stock/RolePanel/RefreshButton");
        Assert.Equal("2017年12月07日 星期四", TextOf("Stock/RolePanel/Role1/Time"));
        Assert.Equal(9000, P.currentGold);
        Run("key Q");
        Assert.Equal("2017年12月08日 星期五", TextOf("Stock/RolePanel/Role1/Time"));
        Assert.Equal(9000, P.currentGold);
        // With the 180-second interval, one second leaves 2:59. After 179 more seconds the
        // countdown runs out, moves the day by itself and starts again at 3:00.
        Run("wait 1");
        Assert.Equal("距离下次行情刷新:2:59", TextOf("Stock/RolePanel/RefreshTime"));
        Run("wait 179");
        Assert.Equal("2017年12月09日 星期六", TextOf("Stock/RolePanel/Role1/Time"));
        Assert.Equal("距离下次行情刷新:3:00", TextOf("Stock/RolePanel/RefreshTime"));
        string news = TextOf("Stock/NewContentText");
        // The news text is used as a key into the private stock dictionary, and the stock it names
        // is listed first after the next refresh.
        Stock mover = Get<System.Collections.Generic.Dictionary<string, Stock>>("stock")[news];
        Run("key Q");
        Assert.Equal(mover.nickName, TextOf("Stock/Node/StockNode(Clone)#1/NickName"));
    }

    [Fact]
    public void BuyPrefillsTheAffordableCountStepsAndBuys()
    {
        NewGame(1);
        Stock st = StockNamed(TextOf("Stock/Node/StockNode(Clone)#1/NickName"));
        // One share costs the price plus 1%, and the prefill is the whole number of shares that
        // 10000 buys. For example, a price of 10 gives one = 10.1 and affordable = floor(990.099)
        // = 990.
        double one = st.currentPrice * 1.01;
        double affordable = Math.Floor(10000 / one);
        Run("click Stock/Node/StockNode(Clone)#1/sell_buy/Buy");
        Assert.True(Shown("Stock/BuyPanel"));
        Assert.True(Shown("Stock/StackedLineGraph"));
        Assert.Equal(Vs.GetNum(affordable, true), TextOf("Stock/BuyPanel/InputField/Text"));
        Run("click Stock/BuyPanel/ReduceButton");
        // Reduce takes a tenth of the unfloored count and floors the result: 990 - 99.0099 =
        // 890.99, which becomes 890.
        double bought = Math.Floor(affordable - 10000 / one * 0.1);
        Assert.Equal(Vs.GetNum(bought), TextOf("Stock/BuyPanel/InputField/Text"));
        Run("click Stock/BuyPanel/Sure");
        Assert.False(Shown("Stock/BuyPanel"));
        Assert.Equal(bought, st.count);
        // On a first purchase the average cost is simply the buying price.
        Assert.Equal(st.currentPrice, st.averageCost);
        // Compared to two decimals, since the cost is a product of doubles.
        Assert.Equal(10000 - bought * one, P.currentGold, 2);
        Assert.StartsWith("你花费了", Tip());
    }

    [Fact]
    public void SellPrefillsTheHeldCountShowsTheProfitAndSells()
    {
        NewGame(1);
        Stock st = Buy("6");
        Run("key Q");
        double cash = P.currentGold;
        Run("click " + Row(st.nickName), "click " + Row(st.nickName) + "/sell_buy/Sell");
        Assert.Equal("6", TextOf("Stock/SellPanel/InputField/Text"));
        // LoseText shows the profit on all 6 held shares at the current price over their average
        // cost.
        Assert.Equal(Vs.GetNum(6 * (st.currentPrice - st.averageCost), true), TextOf("Stock/SellPanel/LoseImage/LoseText"));
        Run("click Stock/SellPanel/Sure");
        Assert.Equal(0, st.count);
        // Proceeds are 6 shares at the current price less 1%, floored before they are added to
        // cash.
        Assert.Equal(cash + Math.Floor(6 * st.currentPrice * 0.99), P.currentGold);
        Assert.StartsWith("你卖掉了", Tip());
    }

    [Fact]
    public void PriceChartDrawsTheLastDaysAndSpaceRedraws()
    {
        NewGame(1);
        Stock st = Buy("1");
        // Eight free refreshes build a price history of several days before the chart is opened.
        for (int i = 0; i < 8; i++) Run("key Q");
        Run("click " + Row(st.nickName), "click " + Row(st.nickName) + "/sell_buy/Buy", "click Stock/StackedLineGraph/seven");
        Assert.Equal(7, Vs.ws.pointValues.Count);
        Assert.Equal((float)st.currentPrice, Vs.ws.pointValues.Last().y);
        Assert.Equal(Date.Day.ToString(), Vs.wmg.xAxisLabels.Last());
        string[] chart = Run("show Stock/StackedLineGraph").Split('\n');
        // The show output has three lines: seven comma-separated day labels ending today, the y
        // range the chart was given, and the points ending at today's price.
        Assert.Matches("^Stock/StackedLineGraph: labels (\\d+,){6}" + Date.Day + "$", chart[0]);
        Assert.Equal("Stock/StackedLineGraph: y " + Vs.wmg.yAxisMinValue + ".." + Vs.wmg.yAxisMaxValue, chart[1]);
        Assert.EndsWith("," + (float)st.currentPrice, chart[2]);
        // Replace strips the path so only the refusal reason is compared.
        Assert.Equal(" is not interactable", Run("click Stock/StackedLineGraph/fifteen").Replace("Stock/StackedLineGraph/fifteen", ""));
        // Setting dayCount directly and pressing Space redraws with 30 points, every x label
        // "Null" and 10 ticks.
        Vs.dayCount = 30;
        Run("key Space");
        Assert.Equal(30, Vs.ws.pointValues.Count);
        Assert.All(Vs.wmg.xAxisLabels, label => Assert.Equal("Null", label));
        Assert.Equal(10, Vs.wmg.xAxisNumTicks);
    }

    [Fact]
    public void RoleCardRenamesAndRedeemsACode()
    {
        NewGame(1);
        string name = P.nickName;
        Run("click Stock/RolePanel/BG/Show");
        Assert.True(Shown("Stock/ShowRole"));
        // Opening the card hides the red point.
        Assert.False(Shown("Stock/RolePanel/BG/RedPoint"));
        Assert.Equal(name, TextOf("Stock/ShowRole/Image/InputField/Text"));
        Run("type Stock/ShowRole/Image/InputField 股神", "click Stock/ShowRole/Change");
        Assert.Equal("股神", P.nickName);
        Run("type Stock/ShowRole/Image/InputField 玩家群号是123456789", "click Stock/ShowRole/CDK");
        // The code adds 10000, so cash goes from 10000 to 20000, shown as 2万.
        Assert.Equal("兑换成功\n资金+10000", Tip());
        Assert.Equal("现金:2万", TextOf("Stock/RolePanel/Role2/CurrentGold"));
    }

    [Fact]
    public void WorldRankListPlacesThePlayerAndThePlayerListShowsTheYearEndUpload()
    {
        NewGame(1);
        Run("click Stock/RolePanel/Role1/Ranklist/View");
        Assert.True(Shown("Stock/Ranklist"));
        Assert.Equal("钱多多", TextOf("Stock/Ranklist/Image/Ranklist0/nickname"));
        // The player is placed in slot 11, the selected slot, between fixed entries; slot 12 reads
        // 900万.
        Assert.Equal(P.nickName, TextOf("Stock/Ranklist/Image/Ranklist11/nickname"));
        Assert.Contains("Stock/Ranklist/Image/Ranklist11/Selection: (shown)", Run("show Stock/Ranklist"));
        Assert.Equal("900万", TextOf("Stock/Ranklist/Image/Ranklist12/rank"));
        Run("click Stock/Ranklist/player");
        Assert.Equal(new[] { "加载成功", "游戏超过一年将会计入排行榜" }, Tips().TakeLast(2));
        Assert.Equal("玩家排行榜蓝", SpriteOf("Stock/Ranklist/player"));
        Assert.DoesNotContain(Enumerable.Range(0, 13), i => Shown("Stock/Ranklist/Image/Ranklist" + i + "/Selection"));
        // Jumping to 2018-12-05 makes the next refresh the year end, which uploads the player to
        // the player list.
        Vs.TestAddDay((new DateTime(2018, 12, 5, 9, 30, 0) - Date).Days);
        Run("key Q");
        Assert.StartsWith("经过了一年的努力", Tips().First(t => t.StartsWith("经过")));
        Run("click Stock/Ranklist/player");
        Assert.Equal(P.nickName, TextOf("Stock/Ranklist/Image/Ranklist0/nickname"));
        Assert.True(Shown("Stock/Ranklist/Image/Ranklist0/Selection"));
        // After the upload the player list holds only the player, so slot 1 is hidden.
        Assert.False(Shown("Stock/Ranklist/Image/Ranklist1"));
    }

    [Fact]
    public void MagicBoxCostsATenthAndYesWins()
    {
        NewGame(1);
        // With 2,000,000 cash a refresh opens the box, whose cost is a tenth of allGold: 20万.
        P.currentGold = 2000000;
        Run("key Q");
        Assert.Equal("花费20万", TextOf("Box/MagicBox/CostText"));
        double all = P.allGold;
        Run("click Box/MagicBox/OpenBox");
        Assert.Equal(2000000 - all * 0.1, P.currentGold);
        Assert.False(Shown("Box/MagicBox/OpenBox"));
        string box = TextOf("Box/MagicBox/NewContentText");
        // An addBoxFinish of 100 makes Yes win here, while RuleTests uses -100 to make it lose.
        P.addBoxFinish = 100;
        double cash = P.currentGold;
        Run("click Box/MagicBox/Yes");
        Assert.StartsWith("成功,资金增加", Tip());
        // The win multiplies cash by 1 + winShift% of the box whose key is the shown text, then
        // floors it.
        Assert.Equal(Math.Floor(cash * (1 + Get<System.Collections.Generic.Dictionary<string, MagicBox>>("mbox")[box].winShift * 0.01)), P.currentGold);
        Assert.True(Shown("Box/MagicBox/OpenBox"));
        Assert.False(Shown("Box/MagicBox/Yes"));
        Assert.Equal("魔盒盈利", GameObject.Find("Cube").GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void WealthMilestonePaysOnce()
    {
        NewGame(1);
        // 300000 cash reaches the first milestone on refresh, which adds 150000 to give 450000;
        // the second refresh must not pay again.
        P.currentGold = 300000;
        Run("key Q");
        Assert.Contains("<color=red><size=25>我等你好久了\n资金+150000</size></color>", Tips());
        Assert.Equal(450000, P.currentGold);
        Run("key Q");
        Assert.Single(Tips(), t => t.Contains("我等你好久了"));
    }

    [Fact]
    public void MusicLoopsInTheGameAndMusicMuteTogglesIt()
    {
        NewGame(1);
        Assert.StartsWith("游戏内音乐0", Bg.clip.name);
        Run("wait 3");
        // After three seconds the playing clip is still one of the in-game tracks.
        Assert.StartsWith("游戏内音乐0", Bg.playing.name);
        Run("click Stock/MusicMute");
        Assert.Equal("关", SpriteOf("Stock/MusicMute"));
        Assert.True(Bg.mute);
        // A bare show lists this audio source last, with its clip and a muted marker.
        Assert.EndsWith("\nCube (1): [" + Bg.playing.name + "] (muted)", Run("show"));
        Assert.True(GameObject.Find("Cube").GetComponent<AudioSource>().mute);
        Run("click Stock/MusicMute");
        Assert.Equal("开", SpriteOf("Stock/MusicMute"));
        Assert.False(Bg.mute);
    }

    [Fact]
    public void CashBelowZeroOpensEndWhoseRestartAndExitLeave()
    {
        NewGame(1);
        // Cash below zero at a refresh opens the End panel.
        P.currentGold = -1;
        Run("key Q");
        Assert.True(Shown("Stock/End"));
        Run("click Stock/End/Restart");
        Assert.True(Shown("Start"));
        Assert.False(Shown("Stock"));
        NewGame(1);
        // Two Escape presses only warn; the third quits, and the tips count down.
        Run("key Escape", "key Escape");
        Assert.False(Application.quit);
        Run("key Escape");
        Assert.Equal(new[] { "再按二次退出游戏", "再按一次退出游戏", "正在退出游戏" }, Tips().TakeLast(3));
        Assert.True(Application.quit);
        // The flag is reset so that the quit from Exit can be seen on its own.
        Application.quit = false;
        P.currentGold = -1;
        Run("key Q", "click Stock/End/Exit");
        Assert.True(Application.quit);
    }

    [Fact]
    public void DesRoundTripsWithAnEightCharacterKey()
    {
        // Eight ASCII characters give the 8-byte key DES takes.
        string secret = Code.EncryptDES("股市有风险，入市需谨慎", "k3y$Word");
        Assert.NotEqual("股市有风险，入市需谨慎", secret);
        Assert.Equal("股市有风险，入市需谨慎", Code.DecryptDES(secret, "k3y$Word"));
    }

    [Fact]
    public void GetNumFormatsMoneyInItsUnitsAndReadsThemBack()
    {
        NewGame(1);
        // Below 10000 the fraction is dropped (500.7 becomes 500). The 万 and 亿 units keep two
        // decimals, 兆 keeps whole numbers up to 1500兆, and 2e16 falls back to exponent form.
        Assert.Equal("500", Vs.GetNum(500.7));
        Assert.Equal("1.23万", Vs.GetNum(12345));
        Assert.Equal("-1.23万", Vs.GetNum(-12345));
        Assert.Equal("1.50亿", Vs.GetNum(1.5e8));
        Assert.Equal("2兆", Vs.GetNum(2e12));
        Assert.Equal("1500兆", Vs.GetNum(1.5e15));
        Assert.Equal("2e16", Vs.GetNum(2e16));
        Assert.Equal("7", Vs.GetNum(7, true));
        var parse = typeof(ViewStock).GetMethod("GetNum", BindingFlags.Instance | BindingFlags.NonPublic, new[] { typeof(string) });
        // The private string overload reads the units back, and an empty string gives 0. 1.23万
        // reads as 12300, so digits cut off in formatting are lost.
        Assert.Equal(new[] { 0, 42, 12300, 1.5e8, 2e12 }, new[] { "", "42", "1.23万", "1.50亿", "2兆" }.Select(t => (double)parse.Invoke(Vs, new object[] { t })));
    }
}
