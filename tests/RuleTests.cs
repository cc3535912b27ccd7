/*
 * Checks the arithmetic and limits the jobs rest on: trade fees and average cost, the weekly,
 * monthly and yearly calendar, price bounds, wealth milestones, codes, the magic box, the rank
 * list, what Continue restores, and the tips that refuse bad input. Tests set Player and Stock
 * fields directly, or jump the calendar with JumpTo, before a key Q refresh, so each rule is
 * reached in a few steps. They then compare exact sums worked out from the values read back.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules the jobs rest on, and the mistakes they refuse.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void TradesChargeTheFeeAverageTheCostAndStepWithinBounds()
    {
        NewGame(1);
        P.currentGold = 100000;
        Stock st = Buy("10");
        double p1 = st.currentPrice;
        Run("key Q");
        double p2 = st.currentPrice;
        Buy("10", Row(st.nickName));
        // Ten shares at p1 and ten at p2 average to their mean. The cash check uses P.rose as the
        // fee rate that JobTests writes as 0.01.
        Assert.Equal((p1 * 10 + p2 * 10) / 20, st.averageCost);
        Assert.Equal(100000 - (p1 + p2) * 10 * (1 + P.rose), P.currentGold, 2);

        Run("click " + Row(st.nickName) + "/sell_buy/Buy");
        string affordable = TextOf("Stock/BuyPanel/InputField/Text");
        // Add on the affordable maximum leaves it unchanged.
        Run("click Stock/BuyPanel/AddButton");
        Assert.Equal(affordable, TextOf("Stock/BuyPanel/InputField/Text"));
        // Reduce at 1 stays at 1.
        Run("type Stock/BuyPanel/InputField 1", "click Stock/BuyPanel/ReduceButton");
        Assert.Equal("1", TextOf("Stock/BuyPanel/InputField/Text"));
        Run("click Stock/BuyPanel/Cancel");
        Assert.False(Shown("Stock/BuyPanel"));

        // With 20 held, Reduce takes a tenth (2) to give 18, and two Adds stop at the 20 held.
        Run("click " + Row(st.nickName) + "/sell_buy/Sell", "click Stock/SellPanel/ReduceButton");
        Assert.Equal("18", TextOf("Stock/SellPanel/InputField/Text"));
        Run("click Stock/SellPanel/AddButton", "click Stock/SellPanel/AddButton");
        Assert.Equal("20", TextOf("Stock/SellPanel/InputField/Text"));
        Run("type Stock/SellPanel/InputField 5");
        double cash = P.currentGold;
        Run("click Stock/SellPanel/Sure");
        // Five shares sell at p2 less the fee, floored. Selling leaves the average cost unchanged
        // and 15 shares held.
        Assert.Equal(cash + Math.Floor(5 * p2 - 5 * p2 * P.rose), P.currentGold);
        Assert.Equal((p1 * 10 + p2 * 10) / 20, st.averageCost);
        Assert.Equal(15, st.count);
    }

    [Fact]
    public void FridayTipsSundaySettlesByTheDayCounterAndMonthsRaiseBoth()
    {
        NewGame(1);
        // Starting on Wednesday 12-06, two refreshes reach Friday's tip and two more reach Sunday
        // 12-10, which pays 5000 (cash 15000). The next Friday and Sunday, 12-15 and 12-17, bring
        // the expense tip and charge 4000 (cash 11000).
        Run("key Q", "key Q");
        Assert.Equal("要发工资了好激动啊", Tip());
        Run("key Q", "key Q");
        Assert.Equal("经过一周的努力工作\n你拿到了5000元薪资", Tip());
        Assert.Equal(15000, P.currentGold);
        Run("key Q", "key Q", "key Q", "key Q", "key Q");
        Assert.Equal("马上就要还款了得省着点才行", Tip());
        Run("key Q", "key Q");
        Assert.Equal("一周的花天酒地\n你总共消耗了4000元开支", Tip());
        Assert.Equal(11000, P.currentGold);
        // Fifteen more days reach 2018-01-01, where income and expenses each rise 25%: 5000 to
        // 6250 and 4000 to 5000.
        for (int i = 0; i < 15; i++) Run("key Q");
        Assert.Equal(new DateTime(2018, 1, 1), Date.Date);
        Assert.Equal("过去一个月了，接下来的一个月里\n收入和开支都会增加25%哦\n收入:5000→6250\n支出:4000→5000", Tip());
        Assert.Equal(6250, P.weekIncome);
    }

    [Fact]
    public void YearTipsComeOnTheirDaysAndTheYearEndRebalancesOnce()
    {
        NewGame(1);
        // Each later tip is read by index, because earlier dialogs stay open.
        JumpTo(2018, 6, 6);
        Run("key Q");
        Assert.Equal("时间已经过去了半年", Tips().First());
        JumpTo(2018, 11, 25);
        Run("key Q");
        Assert.StartsWith("距离结算排名还有十天", Tips()[1]);
        JumpTo(2018, 12, 5);
        Run("key Q");
        Assert.StartsWith("经过了一年的努力\n你的财富排名达到了世界500万位", Tips()[2]);
        JumpTo(2018, 12, 31);
        Run("key Q");
        Assert.StartsWith("<color=red><size=25>继续努力吧</size></color>", Tips()[3]);
        Assert.True(P.endGame);
        // The expected sums start from the base 5000 and 4000, so the jumps apply no monthly raise
        // in between. The year end doubles income and takes expenses to 0.61, and a further 25%
        // applies to both.
        Assert.Equal(5000 * 2 * 1.25, P.weekIncome);
        Assert.Equal(4000 * 0.61 * 1.25, P.weekPay, 6);
        JumpTo(2019, 1, 31);
        Run("key Q");
        // A month later only one more 25% raise is added.
        Assert.Equal(5000 * 2 * 1.25 * 1.25, P.weekIncome);
    }

    [Fact]
    public void PricesPastTheCeilingGrowTheHoldingOnceAndBelowTheFloorCutItAndRestart()
    {
        NewGame(1);
        Stock high = StockNamed(TextOf("Stock/Node/StockNode(Clone)#1/NickName"));
        Stock low = StockNamed(TextOf("Stock/Node/StockNode(Clone)#2/NickName"));
        // A ceiling of 1 puts the first stock above it at once, and a floor of 1e9 puts the second
        // below it.
        high.count = 200;
        high.maxPrice = 1;
        low.count = 200;
        low.minPrice = 1e9;
        Run("key Q");
        Assert.Contains("<color=red>" + high.nickName + "</color>愈发壮大决定低调行事\n持股数量增加15%", Tips());
        // Above the ceiling the holding grows 15% (200 to 230), maxPrice goes from 1 to 6, and
        // Rose shows 999%.
        Assert.Equal(230, high.count, 6);
        Assert.Equal(6, high.maxPrice);
        Assert.Equal("<color=#ce0a0a>999%</color>", TextOf(Row(high.nickName) + "/Rose"));
        Assert.Contains("<color=red>" + low.nickName + "</color>面临倒闭危机\n持股数量减少至20%", Tips());
        // Below the floor the holding falls to 20% (200 to 40) and the price goes back to
        // startPrice.
        Assert.Equal(40, low.count, 6);
        Assert.Equal(low.startPrice, low.currentPrice);
        // The next refresh gives no new tip and no new shares, though maxPrice grows again from 6
        // to 36.
        Run("key Q");
        Assert.Single(Tips(), t => t.Contains("愈发壮大"));
        Assert.Equal(230, high.count, 6);
        Assert.Equal(36, high.maxPrice);
    }

    [Fact]
    public void MilestonesFireOneABandAndGold7TellsTheIncomeItCuts()
    {
        NewGame(1);
        (double gold, string tip, double income)[] bands =
        {
            (500000, "我等你好久了", 5000), (2e6, "233我也是百万富翁了", 5500), (6e6, "也就是一张彩票的事", 6600),
            (2e7, "千万富翁也不过如此", 8580), (2e8, "这个小小的目标终于是达成了", 12870),
            (2e12, "我最后悔的一件事就是来这炒股</size></color>\n\n收入:1.28万→1", 1), (2e10, "工资这种东西拿个一块就够了", 1), (1e16, "！！！", 1)
        };
        foreach (var band in bands)
        {
            P.allGold = band.gold;
            Vs.UpdateUI();
            Assert.Contains(band.tip, Tip());
            Assert.Equal(band.income, P.weekIncome, 6);
        }
        // Only the first band adds cash: 10000 plus 150000.
        Assert.Equal(160000, P.currentGold);
        // Setting an already reached band again adds no dialog, so one tip remains for each band.
        P.allGold = 2e12;
        Vs.UpdateUI();
        Assert.Equal(bands.Length, Tips().Count);
    }

    [Fact]
    public void CodesGiveTheirBonusOnceAndWrongCodesAreRefused()
    {
        NewGame(1);
        Run("click Stock/RolePanel/BG/Show");
        // Returns any refusal from Run followed by the newest tip.
        string Redeem(string code) => Run("type Stock/ShowRole/Image/InputField " + code, "click Stock/ShowRole/CDK") + Tip();
        Assert.Equal("兑换成功\n周薪资增加15%", Redeem("我想成为会飞的小猪"));
        // Income rises 15% (5000 to 5750), and the next code cuts expenses 20% (4000 to 3200).
        Assert.Equal(5750, P.weekIncome, 2);
        Assert.Equal("兑换成功\n周开销减少20%", Redeem("我想学会胸毛碎大石"));
        Assert.Equal(3200, P.weekPay, 2);
        Assert.Equal("兑换成功\n资金+100000", Redeem("88888888"));
        Assert.Equal("兑换成功\n魔盒开启成功率增加3%", Redeem("只会喊666的咸鱼"));
        Assert.Equal(3.085f, P.addBoxFinish);
        // A reused code and an unknown code are both refused, and cash stays at 10000 + 100000.
        Assert.Equal("该CDK已经使用", Redeem("88888888"));
        Assert.Equal("错误的CDK", Redeem("99999999"));
        Assert.Equal(110000, P.currentGold);
    }

    [Fact]
    public void MagicBoxRefusesBelowItsThresholdOrShortOfCashAndLosesOrPasses()
    {
        NewGame(1);
        Assert.Equal("开启条件:总资产>100万", TextOf("Box/MagicBox/CostText"));
        // The button is not interactable, so the click is refused. Invoking onClick directly
        // reaches the handler's own tip.
        Assert.Equal("Box/MagicBox/OpenBox is not interactable", Run("click Box/MagicBox/OpenBox"));
        Host.Find("Box/MagicBox/OpenBox").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("未满足开启条件", Tip());
        // 2e7 cash and a refresh meet the threshold, and 1000 cash is then too little to pay.
        P.currentGold = 2e7;
        Run("key Q");
        P.currentGold = 1000;
        Run("click Box/MagicBox/OpenBox");
        Assert.Equal("资金不足", Tip());
        P.currentGold = 2e7;
        Run("click Box/MagicBox/OpenBox");
        // A rate of -100 makes Yes lose: cash falls by floor(cash × loseShift%) of the shown box.
        P.addBoxFinish = -100;
        double cash = P.currentGold;
        string box = TextOf("Box/MagicBox/NewContentText");
        Run("click Box/MagicBox/Yes");
        Assert.Contains(Tips(), t => t.StartsWith("失败,资金减少"));
        Assert.Equal(cash - Math.Floor(cash * Get<System.Collections.Generic.Dictionary<string, MagicBox>>("mbox")[box].loseShift * 0.01), P.currentGold);
        P.currentGold = 5e7;
        Run("key Q", "click Box/MagicBox/OpenBox");
        cash = P.currentGold;
        // Declining keeps the cash as it was and hides No.
        Run("click Box/MagicBox/No");
        Assert.Equal("小赌怡情，大赌伤身", Tip());
        Assert.Equal(cash, P.currentGold);
        Assert.False(Shown("Box/MagicBox/No"));
    }

    [Fact]
    public void RankListPlacesThePlayerBelowTheTopTenWithoutMovingOthersAndAtTheTop()
    {
        NewGame(1);
        Run("click Stock/RolePanel/Role1/Ranklist/View", "click Stock/Ranklist/local");
        // With 10000 the player ranks 5000001, and the entries worth 20000 and 1000 keep their
        // ranks of 5000000 and 9000000.
        Assert.Equal(5000001, Get<Rank>("r").rank);
        Assert.Equal(new[] { 5000000.0, 9000000.0 }, Vs.rank.Where(r => r.gold == 20000 || r.gold == 1000).Select(r => r.rank));
        Assert.True(Shown("Stock/Ranklist/Image/Ranklist12"));
        // 2e11 cash puts the player at rank 1 above the former top entry and hides rows 10 to 12.
        P.currentGold = 2e11;
        Run("key Q", "click Stock/Ranklist/local");
        Assert.Equal("财富排名:1", TextOf("Stock/RolePanel/Role1/Ranklist"));
        Assert.Equal(P.nickName, TextOf("Stock/Ranklist/Image/Ranklist0/nickname"));
        Assert.True(Shown("Stock/Ranklist/Image/Ranklist0/Selection"));
        Assert.Equal("钱多多", TextOf("Stock/Ranklist/Image/Ranklist1/nickname"));
        Assert.DoesNotContain(new[] { 10, 11, 12 }, i => Shown("Stock/Ranklist/Image/Ranklist" + i));
    }

    [Fact]
    public void ContinueKeepsTheMilestonesReachedAndNotTheSharesSold()
    {
        NewGame(1);
        Stock st = Buy("3");
        Run("key Q");
        Run("click " + Row(st.nickName), "click " + Row(st.nickName) + "/sell_buy/Sell", "click Stock/SellPanel/Sure");
        Assert.Equal(0, st.count);
        P.currentGold = 1e16;
        Run("key Q");
        Assert.Contains("<color=red><size=25>！！！</size></color>", Tips());
        Host.Start();
        Run("click Start/Button");
        // Shares sold before the restart stay at 0 after Continue.
        Assert.Equal(0, StockNamed(st.nickName).count);
        // The 1e16 tip does not reappear on load, yet dropping to 300000 and refreshing still
        // brings the first band's tip.
        Assert.DoesNotContain(Tips(), t => t.Contains("！！！"));
        P.currentGold = 300000;
        Run("key Q");
        Assert.Contains(Tips(), t => t.Contains("我等你好久了"));
    }

    [Fact]
    public void HarmlessMistakesAreRefusedWithATip()
    {
        NewGame(1);
        // Empty input, 0, more than cash buys, and selling shares not held are each refused, and
        // cash stays at 10000.
        Run("click Stock/Node/StockNode(Clone)#1/sell_buy/Buy", "type Stock/BuyPanel/InputField", "click Stock/BuyPanel/Sure");
        Assert.Equal("输入不能为空", Tip());
        Run("type Stock/BuyPanel/InputField 0", "click Stock/BuyPanel/Sure");
        Assert.Equal("输入不能小于1且只能为整数", Tip());
        Run("type Stock/BuyPanel/InputField 100000", "click Stock/BuyPanel/Sure");
        Assert.Equal("资金不足", Tip());
        Run("click Stock/Node/StockNode(Clone)#1/sell_buy/Sell", "type Stock/SellPanel/InputField 5", "click Stock/SellPanel/Sure");
        Assert.Equal("没有那么多的股票", Tip());
        Assert.Equal(10000, P.currentGold);

        string name = P.nickName;
        // An empty nickname and one of eight characters are refused, and the name is unchanged.
        Run("click Stock/RolePanel/BG/Show", "type Stock/ShowRole/Image/InputField", "click Stock/ShowRole/Change");
        Assert.Equal("请输入昵称", Tip());
        Run("type Stock/ShowRole/Image/InputField 一二三四五六七八", "click Stock/ShowRole/Change");
        Assert.Equal("昵称最多七个字符", Tip());
        Assert.Equal(name, P.nickName);

        // After a two-second wait the third Escape gives the first warning again, so the count of
        // presses starts over.
        Run("key Escape", "key Escape", "wait 2", "key Escape");
        Assert.Equal("再按二次退出游戏", Tip());
        Assert.False(Application.quit);
    }
}
