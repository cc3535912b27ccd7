/*
 * Runs a day-by-day stock trading game on one screen. StartGame either restores a player from JSON
 * or builds a new one for a job. It then loads the stock, magic-box, nickname and ranking tables
 * from text assets under Resources, creates one UI node per stock, and starts a timer that calls
 * RefreshTime every second. Each Refresh, whether from the timer, the Q key or the paid refresh
 * button, advances the in-game date by one day, moves the prices of the shown stocks, applies pay,
 * expenses and monthly growth, and writes prices, holdings and the serialized player into
 * PlayerPrefs so a later StartGame can rebuild the state. Buy, ChangeCount and Sure run the buy
 * and sell panels against currentStock, and GetAllGold folds cash and holdings into player.allGold
 * before UpdateUI redraws the role panel. This class does not assign music, so it must be set
 * before StartGame runs, and StartGame must precede every other call because it sets player, r and
 * currentStock.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;
using System.Linq;
using System;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class ViewStock : MonoBehaviour {
    /// <summary>
    /// Graph and series that DrawLine fills with the recent prices of currentStock.
    /// </summary>
    public WMG_Axis_Graph wmg;
    public WMG_Series ws;
    /// <summary>
    /// Stock that the buy and sell panels and the chart act on; set by View, and by EnableOther to
    /// the first shown stock on each refresh.
    /// </summary>
    private Stock currentStock;
    /// <summary>
    /// Loaded or created in StartGame; Refresh serializes it into the SaveGame slot at the start of
    /// each day.
    /// </summary>
    public Player player;
    /// <summary>
    /// Keyed by each stock's content text, not by its nickName; next holds one of these keys.
    /// </summary>
    private Dictionary<string, Stock> stock = new Dictionary<string, Stock>();
    /// <summary>
    /// Magic boxes keyed by nickName, filled by MakeMagicBoxConfig; the open-box button draws a
    /// random key.
    /// </summary>
    private Dictionary<string, MagicBox> mbox = new Dictionary<string, MagicBox>();
    public Transform sell_buy;
    /// <summary>
    /// Seconds counter that RefreshTime raises by one per call; a refresh fires when it reaches
    /// targetTime, which then moves forward by player.cd.
    /// </summary>
    public float refreshTime;
    public float targetTime;
    /// <summary>
    /// Latest price per stock nickName, mirrored into the ST slots by UpdateStockText and read back
    /// from them in StartGame.
    /// </summary>
    private Dictionary<string, double> newprice = new Dictionary<string, double>();
    [HideInInspector]
    public Music music;
    /// <summary>
    /// Set from outside once playerlist is filled; Update then shows a tip, clears the flag and
    /// draws the ranking from playerlist a single time.
    /// </summary>
    public bool finish = false;
    /// <summary>
    /// Content key of the stock whose news is shown and whose move follows its attribute on the
    /// next refresh; stays "first" until the first refresh picks one.
    /// </summary>
    public string next = "first";
    /// <summary>
    /// Pool of random names; GetNickName removes every name it hands out, so names do not repeat.
    /// </summary>
    public List<string> nicklist;
    public List<Rank> playerlist = new List<Rank>();
    private DateTime date;
    private GameObject showtip;
    /// <summary>
    /// Holds the dialog most recently created by ShowTip.
    /// </summary>
    private GameObject dia;
    /// <summary>
    /// Guards StartGame so that it can run only once on this instance.
    /// </summary>
    public bool first = true;
    /// <summary>
    /// Lets the year-end evaluation in Refresh happen a single time.
    /// </summary>
    private bool rankend = true;
    /// <summary>
    /// Chart window in days, set to 7, 15 or 30 by the graph buttons.
    /// </summary>
    public int dayCount;
    /// <summary>
    /// Holding size captured when a panel opens; on the sell side ChangeCount uses it for its step
    /// and cap.
    /// </summary>
    private double currentCount;
    /// <summary>
    /// Quantity picked by the step buttons or typed; Sure uses it when it is nonzero and parses the
    /// field text otherwise.
    /// </summary>
    private double currentBuyNum;
    /// <summary>
    /// Milestone flags for UpdateUI, each paid once and kept in the gold1 to gold8 PlayerPrefs
    /// slots.
    /// </summary>
    private bool gold1 = false;
    private bool gold2 = false;
    private bool gold3 = false;
    private bool gold4 = false;
    private bool gold5 = false;
    private bool gold6 = false;
    private bool gold7 = false;
    private bool gold8 = false;
    /// <summary>
    /// Neighbours drawn above and below the player when the player is outside the top ten.
    /// </summary>
    private Rank up = new Rank();
    private Rank down = new Rank();
    /// <summary>
    /// Local ranking: r first, then the rows from Config/Ranklist.
    /// </summary>
    public List<Rank> rank = new List<Rank>();
    /// <summary>
    /// The player's own entry in the local ranking; its gold is refreshed from player.allGold by
    /// Ranklist.
    /// </summary>
    private Rank r;
    /// <summary>
    /// Price history per nickName that DrawLine charts; Refresh appends one value per day the stock
    /// is shown.
    /// </summary>
    private Dictionary<string, List<double>> dichistory = new Dictionary<string, List<double>>();
    /// <summary>
    /// Escape presses counted toward quitting; Wait sets it back to zero.
    /// </summary>
    private int clickNum = 0;
    /// <summary>
    /// A non-empty json is treated as a saved game and forces save to true whatever the argument
    /// says. An empty json wipes every PlayerPrefs slot this class reads and builds a new Player
    /// for job, which defaults to Director.
    /// </summary>
    public void StartGame(string json, bool save,Job job=Job.Director)
	{
        // Any second call returns at once, so nodes and listeners are not created twice.
        if (!first)
        {
            return;
        }
        first = false;
        showtip = Resources.Load<GameObject>("Prefab/Dialog");
        if (!string.IsNullOrEmpty(json))
        {
            player = JsonUtility.FromJson(json, typeof(Player)) as Player;
            // Forced so that the saved prices, holdings and milestone flags below are also
            // restored.
            save = true;
            // The role head sprite depends on the job, one sprite per job value.
            if(player.job==Job.Graduate)
            {
                transform.Find("RolePanel/BG/RoleHead").GetComponent<Image>().sprite = Resources.Load<Sprite>("Config/Icon/Role1");
            }
            else if (player.job == Job.Director)
            {
                transform.Find("RolePanel/BG/RoleHead").GetComponent<Image>().sprite = Resources.Load<Sprite>("Config/Icon/Role2");
            }
            else if (player.job == Job.Manager)
            {
                transform.Find("RolePanel/BG/RoleHead").GetComponent<Image>().sprite = Resources.Load<Sprite>("Config/Icon/Role3");
            }
        }
        else
        {
            // Clearing these slots keeps MakeStockConfig and the ST loop from picking up stocks,
            // prices or flags left by an earlier game.
            PlayerPrefs.SetString("Stock1", string.Empty);
            PlayerPrefs.SetString("Stock2", string.Empty);
            PlayerPrefs.SetString("Stock3", string.Empty);
            PlayerPrefs.SetString("Stock4", string.Empty);
            PlayerPrefs.SetString("Stock5", string.Empty);
            PlayerPrefs.SetString("Stock6", string.Empty);
            PlayerPrefs.SetString("Stock7", string.Empty);
            PlayerPrefs.SetString("ST0", string.Empty);
            PlayerPrefs.SetString("ST1", string.Empty);
            PlayerPrefs.SetString("ST2", string.Empty);
            PlayerPrefs.SetString("ST3", string.Empty);
            PlayerPrefs.SetString("ST4", string.Empty);
            PlayerPrefs.SetString("ST5", string.Empty);
            PlayerPrefs.SetString("ST6", string.Empty);
            PlayerPrefs.SetString("gold1", false.ToString());
            PlayerPrefs.SetString("gold2", false.ToString());
            PlayerPrefs.SetString("gold3", false.ToString());
            PlayerPrefs.SetString("gold4", false.ToString());
            PlayerPrefs.SetString("gold5", false.ToString());
            PlayerPrefs.SetString("gold6", false.ToString());
            PlayerPrefs.SetString("gold7", false.ToString());
            PlayerPrefs.SetString("gold8", false.ToString());
            PlayerPrefs.SetString("SaveGame", string.Empty);

        }
        // The new-game branch below copies r.nickName, so MakeRanklistConfig must run first; it
        // draws random names from the list that MakeNickNameConfig fills.
        MakeNickNameConfig();
        MakeMagicBoxConfig();
        MakeStockConfig(save);
        MakeRanklistConfig(save);
        //save
        if (save)
        {
            // Each ST slot holds "nickName*price"; for example "A*1250" restores newprice["A"] =
            // 1250. Empty slots are skipped.
            for (int i = 0; i < 7; i++)
            {
                string c = PlayerPrefs.GetString("ST" + i);
                if(string.IsNullOrEmpty(c))
                {
                    continue;
                }
                string[] cc = c.Split('*');
                newprice.Add(cc[0], double.Parse(cc[1]));
            }
            // TryParse leaves a flag false when its slot is empty or unreadable, so that milestone
            // can still be paid.
            bool.TryParse(PlayerPrefs.GetString("gold1"), out gold1);
            bool.TryParse(PlayerPrefs.GetString("gold2"), out gold2);
            bool.TryParse(PlayerPrefs.GetString("gold3"), out gold3);
            bool.TryParse(PlayerPrefs.GetString("gold4"), out gold4);
            bool.TryParse(PlayerPrefs.GetString("gold5"), out gold5);
            bool.TryParse(PlayerPrefs.GetString("gold6"), out gold6);
            bool.TryParse(PlayerPrefs.GetString("gold7"), out gold7);
            bool.TryParse(PlayerPrefs.GetString("gold8"), out gold8);
        }
        else
        {
            //new
            player = new Player();
            // A new game starts with 10000 cash. The job sets weekly income and expenses, the
            // refresh interval cd in seconds and the price of a paid refresh; a Graduate, for
            // example, refreshes every 180 seconds.
            player.nickName = r.nickName;
            player.job = job;
            player.currentGold = 10000;
            if (player.job == Job.Graduate)
            {
                player.weekIncome = 5000;
                player.weekPay = 4000;
                player.cd = 180;
                player.refreshCost = 1000;
            }
            else if(player.job==Job.Director)
            {
                player.weekIncome = 10000;
                player.weekPay = 8000;
                player.cd = 120;
                player.refreshCost = 2000;
            }
            else if(player.job==Job.Manager)
            {
                player.weekIncome = 20000;
                player.weekPay = 16000;
                player.cd = 60;
                player.refreshCost = 3000;
            }
            player.time = GetDate();
        }

        // The first automatic refresh comes player.cd seconds from now, counted by RefreshTime.
        refreshTime = Time.time;
        targetTime = player.cd + refreshTime;
        sell_buy = transform.Find("sell_buy");
        UseText(transform.Find("RolePanel/RefreshCostTip").GetComponent<Text>(),"花费"+ GetNum(player.refreshCost));
        GameObject node = Resources.Load<GameObject>("Prefab/StockNode");
        Transform parent = transform.Find("Node");
        // One node per stock, in dictionary order. The loop index is also the ST slot that
        // UpdateStockText writes for this stock.
        List<string> keys = stock.Keys.ToList();
        for (int i = 0; i < keys.Count; i++)
        {
            Stock st = stock[keys[i]];
            GameObject inst = Instantiate(node, parent);
            st.node = inst.transform;
            st.roseImage = inst.transform.Find("RoseImage").GetComponent<Image>();
            // A saved price replaces the price from the config or from the saved holding.
            if (save)
            {
                if (newprice.ContainsKey(st.nickName))
                {
                    st.currentPrice = newprice[st.nickName];
                }
            }
            UpdateStockText(st, i);
            Button b = inst.GetComponent<Button>();
            // st and inst are declared inside the loop, so each listener keeps its own stock and
            // node.
            b.onClick.AddListener(() => {
                music.Play("UI操作按键音");
                View(st,inst);
            });
        }
        // Fixed start date. For a saved game it moves forward by player.da minus 9997 days, so a
        // da of "10004" resumes 7 days after the start.
        date = new DateTime(2017, 12, 5, 9, 30, 0);
        if(save)
        {
            int number = int.Parse(player.da) - 9997;
            date = date.AddDays(number);
        }
        // This free first refresh picks the shown stocks and sets currentStock, and RegisterButton
        // needs currentStock.node to find the buy and sell buttons.
        Refresh(false);
        RegisterButton();
        UpdateUI();
        this.StartCoroutine(music.RandomPlay());
        // RefreshTime runs once a second, beginning one second from now.
        InvokeRepeating("RefreshTime", 1, 1);
    }
    void Update()
    {
        // Space redraws the chart and Q forces a refresh at no charge.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            DrawLine();
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {
            Refresh(false);
        }
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // Each press starts a Wait, and the earliest pending Wait zeroes clickNum two seconds
            // after the first press. The third press must come inside that window to quit.
            clickNum++;
            if (clickNum == 1)
            {
                ShowTip("再按二次退出游戏");
            }
            else if (clickNum == 2)
            {
                ShowTip("再按一次退出游戏");
            }
            else if (clickNum >= 3)
            {
                ShowTip("正在退出游戏");
                Application.Quit();
            }
            StartCoroutine(Wait());
        }
        // Handled here on the main loop, so the flag may be set from any code that has filled
        // playerlist.
        if (finish)
        {
            ShowTip("加载成功");
            finish = false;
            Finish();
        }
    }
    //测试用途
    public void TestAddDay(int num)
    {
        // Moves the date only; prices, pay and the date text wait for the next Refresh.
        date = date.AddDays(num);
    }

    /// <summary>
    /// Records the price in newprice and, for any index except -1, in ST slot index; trades pass -1
    /// and skip the PlayerPrefs write. Then fills the text fields of the stock's node.
    /// </summary>
    private void UpdateStockText(Stock st,int index)
    {
        if (newprice.ContainsKey(st.nickName))
        {
            newprice[st.nickName] = st.currentPrice;
        }
        else
        {
            newprice.Add(st.nickName, st.currentPrice);
        }
        if(index!=-1)
        {
            PlayerPrefs.SetString("ST" + index, st.nickName + "*" + st.currentPrice);
        }
        UseText(st.node.transform.Find("NickName").GetComponent<Text>(), st.nickName);
        UseText(st.node.transform.Find("CurrentPrice").GetComponent<Text>(), GetNum(st.currentPrice));
        string re = string.Empty;
        // A positive change shows red with the Up icon; zero or a negative change shows green with
        // the Down icon.
        if(st.rose>0)
        {
            re = "<color=#ce0a0a>";
            st.roseImage.sprite = Resources.Load<Sprite>("Config/Icon/Up");
        }
        else if(st.rose<=0)
        {
            re = "<color=#36a224>";
            st.roseImage.sprite = Resources.Load<Sprite>("Config/Icon/Down");
        }
        else
        {
            st.roseImage.sprite = null;
        }
        // rose is a fraction and is floored as a percent: 0.0345 shows "3%", while -0.0345 floors
        // to "-4%".
        re+= Mathf.Floor(st.rose * 100) + "%</color>";
        UseText(st.node.transform.Find("Rose").GetComponent<Text>(), re);
        UseText(st.node.transform.Find("RosePrice").GetComponent<Text>(), GetNum(st.rosePrice));
        UseText(st.node.transform.Find("Count").GetComponent<Text>(), GetNum(st.count));
        // Average cost reads "0" when fewer than one share is held.
        UseText(st.node.transform.Find("AverageCost").GetComponent<Text>(), st.count<1 ? "0" : GetNum(st.averageCost));
    }
    /// <summary>
    /// Floors the value, formats its magnitude with three decimals and a unit suffix, then trims.
    /// For example 30000 becomes "3.000万", then "3.00万" after the digit removal, then "3万". A whole
    /// number below 9999 such as 12 goes "12.000", "12.00", "12".
    /// </summary>
    public string GetNum(double num, bool inttype = false)
    {
        num = Math.Floor(num);
        string result = num.ToString();
        double lastnum = num;
        if(lastnum<0)
        {
            lastnum *= -1;
        }
        // Exactly 9999 falls into none of these ranges and keeps its plain ToString form.
        if (lastnum >= 0 && lastnum < 9999)
        {
            result = lastnum.ToString("F3");
        }
        else if (lastnum > 9999 && lastnum <= 9.9999999E+07)
        {
            result = (lastnum * 0.0001).ToString("F3") + "万";
        }
        else if (lastnum > 9.9999999E+07 && lastnum <= 9.99999999999E+11)
        {
            result = (lastnum * 0.00000001).ToString("F3") + "亿";
        }
        else if (lastnum > 9.99999999999E+11 && lastnum <= 1E+16)
        {
            result = (lastnum * 0.000000000001).ToString("F3") + "兆";
        }
        else if(lastnum>=1E+12)
        {
            // Beyond the top unit the value is written in exponent form, e.g. "2.50e+016" becomes
            // "2.50e16".
            result = num.ToString("e2").Replace("e+0","e");
        }
        if (num < 0)
        {
            result = result.Insert(0, "-");
        }
        // With inttype the decimals are cut for magnitudes below 999, which is how the quantity
        // fields show whole numbers.
        if(inttype&& lastnum >=0 &&  lastnum < 999)
        {
            result = result.Remove(result.IndexOf('.'));
        }
        string[] cc = result.Split('.');
        if(cc.Length==2)
        {
            // Drops one character two places from the end. For a suffixed value that is the last
            // decimal, as in "1.230万" to "1.20万".
            if(cc[1].Length>2)
            {
                if(lastnum<=1E+16)
                {
                    result = result.Remove(result.Length - 2, 1);
                }
            }
        }
        // Strips a ".00" anywhere in the string, so round values lose their decimals entirely.
        result = result.Replace(".00", string.Empty);
        return result;
    }

    /// <summary>
    /// Also moves the single buy and sell button group under the clicked node, so its buttons act
    /// on the stock shown there.
    /// </summary>
    public void View(Stock st,GameObject node)
    {
        currentStock = st;
        sell_buy.transform.parent = node.transform;
    }
    public void Refresh(bool cost)
    {
        // The player is saved before this day's changes, so SaveGame holds the state at the start
        // of the refresh.
        PlayerPrefs.SetString("SaveGame", JsonUtility.ToJson(player));
        // These checks use the date before it advances. The first one marks one year after the
        // start: it ranks the player, shows the result and passes r to the parent HelloBmob
        // component.
        DateTime showYearTip = new DateTime(2018, 12, 5, 9, 30, 0);
        if (date == showYearTip)
        {
            Ranklist(2);
            ShowTip("经过了一年的努力\n你的财富排名达到了世界" + GetNum(r.rank) + "位\n合计拥有了" + GetNum(r.gold) + "元");
            this.GetComponentInParent<HelloBmob>().UpdateRank(r);
        }
        // Ten days before the year mark, a tip announces the coming settlement.
        showYearTip = showYearTip.AddDays(-10);
        if (date == showYearTip)
        {
            ShowTip("距离结算排名还有十天\n结算后可以将总资产计入排行榜\n<color=red>在此期间请保持良好的网络</color>");
        }
        // The variable now holds the date 182 days before the year mark; the month-end check later
        // adds 182 days to get back to the year mark.
        showYearTip = showYearTip.AddDays(-172);
        if (date == showYearTip)
        {
            ShowTip("时间已经过去了半年");
        }
        // player.da counts days. Its parity decides whether a Friday tip or a Sunday belongs to
        // pay or to expenses.
        int weeknum = int.Parse(player.da);
        weeknum += 1;
        player.da = weeknum.ToString();
        music.Play("新一天开始");
        date = date.AddDays(1);
        player.time = GetDate();
        // The news stock, when there is one, goes in first so it becomes shown[0]; EnableOther
        // then adds the held stocks and random ones up to seven.
        List<Stock> shown = new List<Stock>();
        if (next != "first")
        {
            shown.Add(stock[next]);
        }
        EnableOther(shown);
        for (int i = 0; i < shown.Count; i++)
        {
            Stock st = shown[i];
            // Every move starts from the last recorded price, not from any value left on the Stock
            // object.
            st.currentPrice = newprice[st.nickName];
            if (st.content == next)
            {
                // The news stock moves within minPercent to maxPercent, with its sign set by
                // attribute. In 5 of 100 draws (chance 0 to 4) the move is reversed and scaled by
                // 0.61.
                int chance = UnityEngine.Random.Range(0, 100);
                st.rose = UnityEngine.Random.Range(st.minPercent, st.maxPercent);
                st.rose = st.rose*(st.attribute ? 1 : -1);
                if (chance<5)
                {
                    st.rose *= -0.61f;
                }
            }
            else
            {
                // Other stocks move within the shift range, up or down with equal odds.
                st.rose = UnityEngine.Random.Range(st.minShift, st.maxShift);
                st.rose *= UnityEngine.Random.Range(0,2)==1? 1 : -1;
            }
            // Range is called with int bounds, so sp is a whole number from 0 to 99. Values 1 to 4
            // triple the move, 21 to 24 multiply it by 1.5, and the rest leave it unchanged.
            float sp = UnityEngine.Random.Range(0, 100);
            if(sp>0&&sp<5)
            {
                sp = 3;
            }
            else if (sp > 20 && sp < 25)
            {
                sp = 1.5f;
            }
            else
            {
                sp = 1;
            }
            // rose holds a percent until here, where it becomes a fraction. For example a 6 with
            // sp 1 on a price of 1000 gives rosePrice 60 and a new price of 1060.
            st.rose = st.rose * 0.01f* sp;
            st.rosePrice = Math.Floor(st.currentPrice * st.rose);
            st.currentPrice+= Math.Floor(st.rosePrice);
            // Past the cap, a holder of more than 100 shares gets 15% more shares, but only while
            // alreadyChange does not yet hold this nickName. The nickName is appended on every
            // breach, so the bonus comes at most once per stock, while the cap grows sixfold each
            // time.
            if (st.currentPrice > st.maxPrice)
            {
                if (st.count > 100 && !player.alreadyChange.Contains(st.nickName) && !player.alreadyChange.Contains(st.currentPrice.ToString()))
                {
                    ShowTip("<color=red>" + st.nickName + "</color>愈发壮大决定低调行事\n持股数量增加15%");
                    st.count = st.count * 1.15;
                }
                // A rose of 9.99 shows as 999% in UpdateStockText.
                st.rose = 9.99f;
                player.alreadyChange += st.nickName + "*" + st.maxPrice+"*";
                st.maxPrice *= 6;
            }
            else if (st.currentPrice < st.minPrice)
            {
                if (st.count > 100 && !player.alreadyChange.Contains(st.nickName) && !player.alreadyChange.Contains(st.currentPrice.ToString()))
                {
                    ShowTip("<color=red>" + st.nickName + "</color>面临倒闭危机\n持股数量减少至20%");
                }
                st.count = st.count * 0.2;
                st.rose = -9.99f;
                player.alreadyChange += st.nickName + "*" + st.minPrice+"*";
                st.currentPrice = st.startPrice;
            }
            // A stock's first appearance creates an empty history without this day's price, so the
            // chart only counts prices from later days.
            if (dichistory.ContainsKey(st.nickName))
            {
                dichistory[st.nickName].Add(st.currentPrice);
            }
            else
            {
                dichistory.Add(st.nickName, new List<double>());
            }
            // Passing i means the ST slots hold the stocks shown today, in shown order, which is
            // what StartGame restores.
            UpdateStockText(st, i);
        }
        // A month has ended when the new date and the day before it fall in different months.
        int month = date.Month;
        int nowmonth = date.AddDays(-1).Month;
        if (month != nowmonth)
        {
            // Runs once, at the first month change after the year mark. It uses r.rank as last
            // computed and, by that rank, multiplies expenses by 10, 5 or 3, or doubles income and
            // scales expenses by 0.61.
            if(rankend&&date>showYearTip.AddDays(182))
            {
                rankend = false;
                if (!player.endGame)
                {
                    if (r.rank == 1)
                    {
                        ShowTip("<color=red><size=25>当之无愧的第一</size></color>\n随着身价的上涨消费也更加肆无忌惮\n支出增加10倍:\n支出:" + GetNum(player.weekPay) + "→" + GetNum(player.weekPay * 10));
                        player.weekPay *= 10;
                        player.endGame = true;
                    }
                    else if (r.rank > 1 && r.rank <= 100)
                    {
                        ShowTip("<color=red><size=25>世界百强！</size></color>\n随着身价的上涨消费也更加肆无忌惮\n支出增加5倍:\n支出:" + GetNum(player.weekPay) + "→" + GetNum(player.weekPay * 5));
                        player.weekPay *= 5;
                        player.endGame = true;
                    }
                    else if (r.rank > 100 && r.rank <= 500)
                    {
                        ShowTip("<color=red><size=25>世界五百强！</size></color>\n随着身价的上涨消费也更加肆无忌惮\n支出增加3倍:\n支出:" + GetNum(player.weekPay) + "→" + GetNum(player.weekPay * 3));
                        player.weekPay *= 3;
                        player.endGame = true;
                    }
                    else
                    {
                        ShowTip("<color=red><size=25>继续努力吧</size></color>\n\n收入增加2倍:" + GetNum(player.weekIncome) + "→" + GetNum(player.weekIncome * 2) + "\n支出:" + GetNum(player.weekPay) + "→" + GetNum(player.weekPay * 0.61));
                        player.weekIncome *= 2;
                        player.weekPay *= 0.61;
                        player.endGame = true;
                    }
                }
            }
            // Each month multiplies income and expenses by 1.25, e.g. income 10000 becomes 12500;
            // this applies after any year-end change above.
            ShowTip("过去一个月了，接下来的一个月里\n收入和开支都会增加25%哦\n收入:" + GetNum(player.weekIncome) + "→" + GetNum(player.weekIncome * 1.25) + "\n支出:" + GetNum(player.weekPay) + "→" + GetNum(player.weekPay * 1.25));
            player.weekIncome *= 1.25;
            player.weekPay *= 1.25;
        }
        // Sundays fall seven days apart, an odd number, so the day-count parity flips each Sunday:
        // income is paid one week and expenses are charged the next.
        if (date.DayOfWeek == DayOfWeek.Friday)
        {
            if (weeknum%2==0)
            {
                ShowTip("要发工资了好激动啊");
            }
            else 
            {
                ShowTip("马上就要还款了得省着点才行");
            }
        }
        if(date.DayOfWeek==DayOfWeek.Sunday)
        {
            if (weeknum % 2 == 0)
            {
                player.currentGold += Math.Floor(player.weekIncome);
                ShowTip("经过一周的努力工作\n你拿到了" + GetNum(player.weekIncome) + "元薪资");
            }
            else
            {
                player.currentGold -= Math.Floor(player.weekPay);
                ShowTip("一周的花天酒地\n你总共消耗了" + GetNum(player.weekPay) + "元开支");
            }
        }
        // Only the paid refresh button passes cost as true.
        if (cost)
        {
            player.currentGold -= player.refreshCost;
        }
        // Cash below zero opens the End panel with its exit and restart buttons.
        if(player.currentGold<0)
        {
            transform.Find("End").gameObject.SetActive(true);
        }
        GetAllGold();
        // The next news stock is drawn from today's shown stocks.
        List<string> list = shown.Select(t => t.content).ToList();
        next = list[UnityEngine.Random.Range(0, list.Count)];
        UseText(transform.Find("NewContentText").GetComponent<Text>(), next);
        UpdateBoxCondition(transform.parent.Find("Box/MagicBox/CostText").GetComponent<Text>());
    }
    /// <summary>
    /// Sums the floored market value of all held stocks and writes each one into consecutive
    /// Stock1.. slots, emptying the slots after them. MakeStockConfig reads these slots back, seven
    /// at most.
    /// </summary>
    private void GetAllGold()
    {
        // The grouping only splits held from unheld stocks; the inner check still skips every
        // stock with a count of zero.
        var query = from t in stock
                    group t by t.Value.count > 0;
        double allstockgold = 0;
        int count = 0;
        foreach (var item in query)
        {
            foreach (var st in item)
            {
                if (st.Value.count > 0)
                {
                    count++;
                    allstockgold += Math.Floor(st.Value.count * st.Value.currentPrice);
                    PlayerPrefs.SetString("Stock" + count, JsonUtility.ToJson(st.Value));
                }
            }
        }
        // Empties the slots after the last one written, so stocks sold since the last call are not
        // restored.
        for (int i = count + 1; i <= 7; i++)
        {
            PlayerPrefs.SetString("Stock" + i, string.Empty);
        }
        // allGold is cash plus the floored market value of every holding.
        player.allGold = player.currentGold + allstockgold;
        UpdateUI();
    }

    /// <summary>
    /// Adds every held stock to shown and hides every node that is not held, then picks random
    /// unheld stocks until seven are shown. It finally makes shown[0] the current stock.
    /// </summary>
    private void EnableOther(List<Stock> shown)
    {
        List<Stock> allstock = stock.Values.ToList();
        for (int i = 0; i < allstock.Count; i++)
        {
            var item = allstock[i];
            if (item.count > 0)
            {
                bool another = false;
                for (int j = 0; j < shown.Count; j++)
                {
                    if (shown[j].nickName == item.nickName)
                    {
                        another = true;
                    }
                }
                if (!another)
                {
                    shown.Add(item);
                    item.node.gameObject.SetActive(true);
                }
            }
            else
            {
                item.node.gameObject.SetActive(false);
            }
        }
        // A duplicate pick steps i back so that it does not use up a slot; the loop keeps drawing
        // until shown reaches seven.
        for (int i = 0; i < 7; i++)
        {
            if (shown.Count == 7)
            {
                break;
            }
            var item = allstock[UnityEngine.Random.Range(0, allstock.Count)];
            bool flag = false;
            for (int j = 0; j < shown.Count; j++)
            {
                if (shown[j].nickName == item.nickName)
                {
                    flag = true;
                }
            }
            if (flag)
            {
                i--;
            }
            else
            {
                item.node.gameObject.SetActive(true);
                shown.Add(item);
            }
        }
        // The news stock's node may have been hidden above if it is not held, so it is shown again
        // here.
        if (next != "first")
        {
            stock[next].node.gameObject.SetActive(true);
        }
        // shown[0] is the news stock whenever one exists. The buy and sell buttons move under its
        // node, which goes to the top of the list.
        currentStock = shown[0];
        sell_buy.parent = currentStock.node;
        currentStock.node.SetAsFirstSibling();
        sell_buy.gameObject.SetActive(true);
    }
    /// <summary>
    /// Opens the buy or sell panel for currentStock. Buying fills in the most shares the cash can
    /// pay for with the fee rate player.rose. For example, price 100, rate 0.01 and cash 10000 give
    /// 101 per share and 99 shares.
    /// </summary>
    public void Buy(bool buy)
    {
        currentBuyNum = 0;
        music.Play("UI操作按键音");
        string panel = buy ? "BuyPanel" : "SellPanel";
        double buynum = 0;
        if (buy)
        {
            if (player.currentGold < currentStock.currentPrice * (player.rose + 1))
            {
                buynum = 0;
            }
            else
            {
                double costOne = currentStock.currentPrice * (player.rose + 1);
                buynum = Math.Floor(player.currentGold / costOne);
                currentBuyNum = buynum;
            }
        }
        else
        {
            // Selling fills in the whole holding and shows the profit or loss as count times the
            // gap between price and average cost.
            buynum = currentStock.count;
            transform.Find(panel+"/LoseImage/LoseText").GetComponent<Text>().text = GetNum(currentStock.count * (currentStock.currentPrice - currentStock.averageCost));
        }
        currentCount = currentStock.count;
        transform.Find(panel + "/InputField").GetComponent<InputField>().text = GetNum(buynum,true);
        transform.Find(panel).gameObject.SetActive(true);
        if (!buy)
        {
            // The field already holds the full count, so this add step is capped back at the count
            // and sets currentBuyNum for Sure.
            ChangeCount(true,false);
        }
        DrawLine();
        transform.Find("StackedLineGraph").gameObject.SetActive(true);
        transform.Find(panel + "/BUY").GetComponent<Text>().text = (buy ? "买入" : "卖出") + "<color=red>" + currentStock.nickName + "</color>";
    }
    /// <summary>
    /// Takes the quantity from currentBuyNum when it is set and otherwise parses the field text
    /// with its unit suffix, then buys or sells and closes the panels. Cancel runs after both
    /// success and a refused trade.
    /// </summary>
    public void Sure(bool buy)
    {
        string panel = buy ? "BuyPanel" : "SellPanel";
        Text buynum = transform.Find(panel + "/InputField/Text").GetComponent<Text>();
        if (string.IsNullOrEmpty(buynum.text))
        {
            ShowTip("输入不能为空");
            return;
        }
        double num = 0;
        if (currentBuyNum == 0)
        {
            // The field's Text child is read, which holds the text currently displayed.
            num = GetNum(buynum.text);
        }
        else
        {
            num = currentBuyNum;
            currentBuyNum = 0;
        }
        if (num < 1)
        {
            ShowTip("输入不能小于1且只能为整数");
            return;
        }
        if (buy)
        {
            double needcost = currentStock.currentPrice * num;
            double fee = needcost * player.rose;
            if (needcost + fee > player.currentGold)
            {
                ShowTip("资金不足");
            }
            else
            {
                ShowTip("你花费了" + GetNum(needcost + fee) + "元买入\n<color=red>" + currentStock.nickName + "</color>×" + GetNum(num) + "\n其中交易费用收取" + GetNum(fee)+"元");
                currentStock.count += num;
                // The average cost is weighted by shares and leaves out the fee. For example, 10
                // shares at 100 plus 10 bought for 1200 give 20 shares averaging 110.
                currentStock.averageCost = (currentStock.averageCost * (currentStock.count - num) + needcost) / currentStock.count;
                player.currentGold -= needcost + fee;
                UpdateStockText(currentStock, -1);
                UpdateUI();
                transform.Find(panel).gameObject.SetActive(false);
            }
        }
        else
        {
            if (num > currentStock.count)
            {
                ShowTip("没有那么多的股票");
            }
            else
            {
                double proceeds = currentStock.currentPrice * num;
                double fee = proceeds * player.rose;
                ShowTip("你卖掉了<color=red>" + currentStock.nickName + "</color>×" + GetNum(num)  +"\n获得了" + GetNum(proceeds-fee)+"元\n其中交易费用收取" + GetNum(fee)+"元");
                // Selling keeps averageCost unchanged and credits the floored proceeds after the
                // fee.
                player.currentGold += Math.Floor(proceeds - fee);
                currentStock.count -= num;
                UpdateStockText(currentStock, -1);
                UpdateUI();
                transform.Find(panel).gameObject.SetActive(false);
            }
        }
        Cancel(buy);
    }
    /// <summary>
    /// Reverses the unit suffixes of the formatting GetNum, e.g. "3.5万" gives 35000. Empty text
    /// counts as 0, and double.Parse throws on any other text it cannot read.
    /// </summary>
    private double GetNum(string t)
    {
        if(string.IsNullOrEmpty(t))
        {
            t = "0";
        }
        if (t.Contains("万"))
        {
            t = t.Replace("万", string.Empty);
            return double.Parse(t) * 10000;
        }
        else if (t.Contains("亿"))
        {
            t = t.Replace("亿", string.Empty);
            return double.Parse(t) * 100000000;
        }
        else if (t.Contains("兆"))
        {
            t = t.Replace("兆", string.Empty);
            return double.Parse(t) * 1000000000000;
        }
        else
        {
            return double.Parse(t);
        }
    }
    private void Cancel(bool buy)
    {
        transform.Find(buy ? "BuyPanel" : "SellPanel").gameObject.SetActive(false);
        transform.Find("StackedLineGraph").gameObject.SetActive(false);
    }

    /// <summary>
    /// Maps the English weekday name to a Chinese label and formats the date as year, month and day
    /// with Chinese unit characters.
    /// </summary>
    private string GetDate()
    {
        string weekday = date.DayOfWeek.ToString();
        switch (weekday)
        {
            case "Monday":
                weekday = "星期一";
                break;
            case "Tuesday":
                weekday = "星期二";
                break;
            case "Wednesday":
                weekday = "星期三";
                break;
            case "Thursday":
                weekday = "星期四";
                break;
            case "Friday":
                weekday = "星期五";
                break;
            case "Saturday":
                weekday = "星期六";
                break;
            case "Sunday":
                weekday = "星期日";
                break;
        }
        return date.ToString("yyyy年MM月dd日 " +weekday);
    }

    /// <summary>
    /// Adds listeners without clearing old ones, so it is meant to run once.
    /// </summary>
    public void RegisterButton()
    {
        // The role dialog opens with the current name filled in and clears the red-point marker.
        transform.Find("RolePanel/BG/Show").GetComponent<Button>().onClick.AddListener(()=> 
        {
            transform.Find("ShowRole/Image/InputField").GetComponent<InputField>().text = r.nickName;
            transform.Find("ShowRole").gameObject.SetActive(true);
            transform.Find("RolePanel/BG/RedPoint").gameObject.SetActive(false);
        });
        transform.Find("ShowRole/Change").GetComponent<Button>().onClick.AddListener(()=> 
        {
           // A name is accepted only if it is non-empty and at most seven characters; it is then
           // copied to both r and player.
           string nickName= transform.Find("ShowRole/Image/InputField").GetComponent<InputField>().text;
            if(string.IsNullOrEmpty(nickName))
            {
                ShowTip("请输入昵称");
                return;
            }
            if(nickName.Length>7)
            {
                ShowTip("昵称最多七个字符");
            }
            else
            {
                r.nickName = nickName;
                player.nickName = nickName;
            }
        });
        transform.Find("ShowRole/CDK").GetComponent<Button>().onClick.AddListener(()=> 
       {
           music.Play("UI操作按键音");
           string c=transform.Find("ShowRole/Image/InputField").GetComponent<InputField>().text;
           // Used codes are appended to player.cdk and checked as substrings. An empty input is
           // reported as already used, since every string contains the empty string.
           if(player.cdk.Contains(c))
           {
               ShowTip("该CDK已经使用");
               return;
           }
           if(c=="我想成为会飞的小猪")
           {
               // addWeekincome grows by 0.15 and weekIncome is multiplied by that running factor,
               // not by a fixed 1.15.
               player.addWeekincome += 0.15f;
               player.weekIncome *= player.addWeekincome;
               ShowTip("兑换成功\n周薪资增加15%");
               player.cdk+= c;
           }
           else if (c == "我想学会胸毛碎大石")
           {
               player.addWeekPay -= 0.20f;
               player.weekPay *= player.addWeekPay;
               ShowTip("兑换成功\n周开销减少20%");
               player.cdk += c;
           }
           else if (c == "玩家群号是123456789")
           {
               player.currentGold += 10000;
               ShowTip("兑换成功\n资金+10000");
               player.cdk += c;
           }
           else if (c == "88888888")
           {
               player.currentGold += 100000;
               ShowTip("兑换成功\n资金+100000");
               player.cdk += c;
           }
           else if (c == "只会喊666的咸鱼")
           {
               // addBoxFinish is added to a box's win chance in percentage points by
               // SelectMagicBox.
               player.addBoxFinish += 3.085f;
               ShowTip("兑换成功\n魔盒开启成功率增加3%");
               player.cdk += c + "*";
           }
           else
           {
               ShowTip("错误的CDK");
           }
           UpdateUI();
       });
        transform.Find("RolePanel/Role1/Ranklist/View").GetComponent<Button>().onClick.AddListener(()=> 
        {
            music.Play("UI操作按键音");
            transform.Find("Ranklist").gameObject.SetActive(true);
            this.Ranklist(2);
        });
        // Each window button sets dayCount and redraws the chart; DrawLine enables a button only
        // when the history has that many days.
        transform.Find("StackedLineGraph/seven").GetComponent<Button>().onClick.AddListener(() =>
        {
            dayCount = 7;
            DrawLine();
        });
        transform.Find("StackedLineGraph/fifteen").GetComponent<Button>().onClick.AddListener(() =>
        {
            dayCount = 15;
            DrawLine();
        });
        transform.Find("StackedLineGraph/thirty").GetComponent<Button>().onClick.AddListener(() =>
        {
            dayCount = 30;
            DrawLine();
        });
        // TryParse writes 0 when the text has a unit suffix such as "3万", so Sure then falls back
        // to parsing the field text itself.
        transform.Find("BuyPanel/InputField").GetComponent<InputField>().onEndEdit.AddListener((string a)=> 
        {
            double.TryParse(transform.Find("BuyPanel/InputField").GetComponent<InputField>().text,out currentBuyNum);
        });
        transform.Find("SellPanel/InputField").GetComponent<InputField>().onEndEdit.AddListener((string a) =>
        {
            double.TryParse(transform.Find("SellPanel/InputField").GetComponent<InputField>().text, out currentBuyNum);
        });
        transform.Find("Ranklist/player").GetComponent<Button>().onClick.AddListener(()=> 
        {
            Ranklist(1);
        });
        transform.Find("Ranklist/local").GetComponent<Button>().onClick.AddListener(() =>
        {
            Ranklist(2);
        });
        transform.Find("End/Exit").GetComponent<Button>().onClick.AddListener(()=> 
        {
            ReStart(false);
        });
        transform.Find("End/Restart").GetComponent<Button>().onClick.AddListener(() =>
        {
            ReStart(true);
        });
        transform.Find("BuyPanel/AddButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            ChangeCount(true,true);
        });
        transform.Find("BuyPanel/ReduceButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            ChangeCount(false, true);
        });
        transform.Find("SellPanel/AddButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            ChangeCount(true, false);
        });
        transform.Find("SellPanel/ReduceButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            ChangeCount(false, false);
        });
        transform.Find("SellPanel/Sure").GetComponent<Button>().onClick.AddListener(() =>
        {
            music.Play("UI操作按键音");
            Sure(false);
        });
        transform.Find("SellPanel/Cancel").GetComponent<Button>().onClick.AddListener(() =>
        {
            music.Play("UI操作按键音");
            Cancel(false);
        });
        transform.Find("BuyPanel/Sure").GetComponent<Button>().onClick.AddListener(() =>
        {
            music.Play("UI操作按键音");
            Sure(true);
        });
        transform.Find("BuyPanel/Cancel").GetComponent<Button>().onClick.AddListener(() =>
        {
            music.Play("UI操作按键音");
            Cancel(true);
        });
        // sell_buy is a single object that moves between stock nodes, so these listeners, added
        // once, follow it to whichever stock is current.
        currentStock.node.Find("sell_buy/Buy").GetComponent<Button>().onClick.AddListener(() =>
        {
            music.Play("UI操作按键音");
            Buy(true);
        });
        currentStock.node.Find("sell_buy/Sell").GetComponent<Button>().onClick.AddListener(() =>
        {
            music.Play("UI操作按键音");
            Buy(false);
        });
        transform.parent.Find("Box/MagicBox/OpenBox").GetComponent<Button>().onClick.AddListener(() =>
        {
            music.Play("UI操作按键音");
            // Opening needs total assets at or above nextAllGold and costs 10% of allGold in cash.
            // The next threshold becomes 110%; for example, 200000 in assets costs 20000 and sets
            // the next threshold to 220000.
            if (player.allGold < player.nextAllGold)
            {
                ShowTip("未满足开启条件");
                return;
            }
            double cost = player.allGold*0.1;
            if (player.currentGold<cost)
            {
                ShowTip("资金不足");
                return;
            }
            player.nextAllGold = player.allGold * 1.1;
            player.currentGold -= cost;
            Text ct = transform.parent.Find("Box/MagicBox/CostText").GetComponent<Text>();
            // The cost text stays empty until Yes or No is chosen; SelectMagicBox writes it again.
            ct.text = null;
            transform.parent.Find("Box/MagicBox").GetComponent<Animator>().Play("magicBox");
            List<string> list = mbox.Keys.ToList();
            var key = list[UnityEngine.Random.Range(0, list.Count)];
            transform.parent.Find("Box/MagicBox/NewContentText").GetComponent<Text>().text = key;
            transform.parent.Find("Box/MagicBox/OpenBox").gameObject.SetActive(false);
            transform.parent.Find("Box/MagicBox/Yes").gameObject.SetActive(true);
            transform.parent.Find("Box/MagicBox/No").gameObject.SetActive(true);
            Button b= transform.parent.Find("Box/MagicBox/Yes").GetComponent<Button>();
            // Old listeners are removed so that each opening's Yes and No act only on the box
            // drawn this time.
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() =>
            {
                music.Play("UI操作按键音");
                SelectMagicBox(true,key, ct);
            });
            b = transform.parent.Find("Box/MagicBox/No").GetComponent<Button>();
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() =>
            {
                music.Play("UI操作按键音");
                SelectMagicBox(false, key, ct);
            });
            GetAllGold();
        });

        transform.Find("RolePanel/RefreshButton").GetComponent<Button>().onClick.AddListener(() => 
        {
            music.Play("UI操作按键音");
            Refresh(true);
        });
    }
    /// <summary>
    /// Returns the box to its idle state. On Yes, it rolls 1 to 99 and wins when the roll is at or
    /// below chance plus addBoxFinish; a box with chance 40 wins on 40 of the 99 rolls. A win adds
    /// winShift percent of cash and a loss removes loseShift percent, both floored.
    /// </summary>
    private void SelectMagicBox(bool yes,string content,Text t)
    {    
        transform.parent.Find("Box/MagicBox").GetComponent<Animator>().Play("Idle");
        transform.parent.Find("Box/MagicBox/OpenBox").gameObject.SetActive(true);
        transform.parent.Find("Box/MagicBox/Yes").gameObject.SetActive(false);
        transform.parent.Find("Box/MagicBox/No").gameObject.SetActive(false);
        if (yes)
        {
            MagicBox magicBox = mbox[content];
            double winChance = magicBox.chance + player.addBoxFinish;
            int rand = UnityEngine.Random.Range(1, 100);
            if (rand <= winChance)
            {
                ShowTip("成功,资金增加" + magicBox.winShift + "%");
                music.Play("魔盒盈利");
                player.currentGold += Math.Floor(magicBox.winShift * 0.01 * player.currentGold);
            }
            else
            {
                ShowTip("失败,资金减少" + magicBox.loseShift + "%");
                music.Play("魔盒亏损");
                player.currentGold -= Math.Floor(magicBox.loseShift * 0.01 * player.currentGold);
            }
            GetAllGold();
        }
        else
        {
            ShowTip("小赌怡情，大赌伤身");
        }
        UpdateBoxCondition(t);
    }
    /// <summary>
    /// Enables the open button only when total assets exceed nextAllGold, and shows either the cost
    /// or the required total.
    /// </summary>
    private void UpdateBoxCondition(Text t)
    {
        bool can = player.allGold > player.nextAllGold;
        t.transform.parent.Find("OpenBox").GetComponent<Button>().interactable = can;
        t.text = can ? "花费" + GetNum(player.allGold * 0.1) : "开启条件:总资产>" + GetNum(player.nextAllGold);
    }

    /// <summary>
    /// Pays at most one milestone per call, the first unpaid band that contains allGold. A band
    /// skipped in a single jump stays unpaid, and assets between 50000000 and 100000000 fall in no
    /// band. Then it redraws the role panel.
    /// </summary>
    public void UpdateUI()
    {
        if (!gold1 && player.allGold > 230000 && player.allGold <= 1000000)
        {
            gold1 = true;
            ShowTip("<color=red><size=25>我等你好久了\n资金+150000</size></color>");
            player.currentGold += 150000;
            PlayerPrefs.SetString("gold1", gold1.ToString());
        }
        else if (!gold2 && player.allGold > 1000000 && player.allGold <= 5000000)
        {
            gold2 = true;
            ShowTip("<color=red><size=25>233我也是百万富翁了</size></color>\n\n收入:" + GetNum(player.weekIncome) + "→" + GetNum(player.weekIncome * 1.1));
            player.weekIncome *= 1.1;
            PlayerPrefs.SetString("gold2", gold2.ToString());
        }
        else if (!gold3 && player.allGold > 5000000 && player.allGold <= 10000000)
        {
            gold3 = true;
            ShowTip("<color=red><size=25>也就是一张彩票的事？！</size></color>\n\n收入:" + GetNum(player.weekIncome) + "→" + GetNum(player.weekIncome * 1.2));
            player.weekIncome *= 1.2;
            PlayerPrefs.SetString("gold3", gold3.ToString());
        }
        else if (!gold4 && player.allGold > 10000000 && player.allGold <= 50000000)
        {
            gold4 = true;
            ShowTip("<color=red><size=25>千万富翁也不过如此</size></color>\n\n收入:" + GetNum(player.weekIncome) + "→" + GetNum(player.weekIncome * 1.3));
            player.weekIncome *= 1.3;
            PlayerPrefs.SetString("gold4", gold4.ToString());
        }
        else if (!gold5 && player.allGold > 100000000 && player.allGold <= 10000000000)
        {
            gold5 = true;
            ShowTip("<color=red><size=25>这个小小的目标终于是达成了</size></color>\n\n收入:" + GetNum(player.weekIncome) + "→" + GetNum(player.weekIncome * 1.5));
            player.weekIncome *= 1.5;
            PlayerPrefs.SetString("gold5", gold5.ToString());
        }
        else if (!gold6 && player.allGold > 10000000000 && player.allGold <= 1000000000000)
        {
            gold6 = true;
            ShowTip("<color=red><size=25>工资这种东西拿个一块就够了</size></color>\n\n收入:" + GetNum(player.weekIncome) + "→" + 1);
            player.weekIncome = 1;
            PlayerPrefs.SetString("gold6", gold6.ToString());
        }
        else if (!gold7 && player.allGold > 1000000000000 && player.allGold <= 9000000000000000)
        {
            gold7 = true;
            ShowTip("<color=red><size=25>我最后悔的一件事就是来这炒股</size></color>\n\n收入:" + GetNum(player.weekIncome) + "→" + 1);
            player.weekIncome = 1;
            PlayerPrefs.SetString("gold7", gold7.ToString());
        }
        else if (!gold8 && player.allGold > 9000000000000000)
        {
            gold8 = true;
            player.weekIncome = 1;
            ShowTip("<color=red><size=25>！！！</size></color>");
            PlayerPrefs.SetString("gold8", gold8.ToString());
        }
        string job = string.Empty;
        if(player.job==Job.Graduate)
        {
            job = "毕业生";
        }
        else if(player.job==Job.Director)
        {
            job = "主管";
        }
        else if(player.job==Job.Manager)
        {
            job = "经理";
        }
        // Refreshes r.gold and the local ranking so the rank shown below is current.
        Ranklist(2);
        UseText(transform.Find("RolePanel/Role1/Job").GetComponent<Text>(), "职业:" + job);
        UseText(transform.Find("RolePanel/Role1/Time").GetComponent<Text>(), player.time);
        UseText(transform.Find("RolePanel/Role1/Ranklist").GetComponent<Text>(), "财富排名:" + GetNum(r.rank));
        UseText(transform.Find("RolePanel/Role2/Salary").GetComponent<Text>(), "周薪酬:" + GetNum(player.weekIncome));
        UseText(transform.Find("RolePanel/Role2/Cost").GetComponent<Text>(), "周开销:" + GetNum(player.weekPay));
        UseText(transform.Find("RolePanel/Role2/AllGold").GetComponent<Text>(), "总资产:" + GetNum(player.allGold));
        UseText(transform.Find("RolePanel/Role2/CurrentGold").GetComponent<Text>(), "现金:" + GetNum(player.currentGold));
    }
    /// <summary>
    /// Creates a new dialog under this object on every call; the third Button found in the prefab
    /// destroys it.
    /// </summary>
    public void ShowTip(string content)
    {
        GameObject go = Instantiate(showtip, transform);
        dia = go;
        go.GetComponentsInChildren<Button>()[2].onClick.AddListener(() =>
        {
            Destroy(go);
        });
        Text text = go.transform.Find("Image/Text").GetComponent<Text>();
        UseText(text, content);
        go.SetActive(true);
    }
    /// <summary>
    /// With cd 120, a refresh fires every 120 calls and targetTime then moves ahead by cd. The
    /// countdown shows minutes and zero-padded seconds, so 75 reads "1:15" and 5 reads "0:05".
    /// </summary>
    void RefreshTime()
    {
        refreshTime += 1;
        if (refreshTime >= targetTime)
        {
            targetTime += player.cd;
            Refresh(false);
        }
        int time = (int)(targetTime - refreshTime);
        int sec = time % 60;
        string result = time / 60 + ":" + (sec < 10 ? "0" + sec : sec.ToString());
        UseText(transform.Find("RolePanel/RefreshTime").GetComponent<Text>(), "距离下次行情刷新:" + result);
    }
    public void UseText(Text text, string content)
    {
        text.text = content;
    }
    /// <summary>
    /// Steps the quantity by a tenth of the maximum: shares the cash can buy, or the held count
    /// when selling. Adding caps at that maximum and subtracting stops at 1, then the result is
    /// floored. For example, with 99.01 affordable the step from 0 gives 9.9, which floors to 9.
    /// </summary>
    private void ChangeCount(bool add, bool buy)
    {
        music.Play("UI操作按键音");
        string panel = buy ? "BuyPanel" : "SellPanel";
        InputField ipfield = transform.Find(panel + "/InputField").GetComponent<InputField>();
        double c = GetNum(ipfield.text);
        double num = 0;
        double costOne = currentStock.currentPrice * (player.rose + 1);
        if (buy)
        {
            double maybuy = player.currentGold / costOne;
            num = maybuy * 0.1;
        }
        else
        {
            num = currentCount*0.1;
        }
        c += add ? num : -num;
        if (add)
        {
            double maybuy = player.currentGold / costOne;
            if (!buy)
            {
                maybuy = currentCount;
            }
            if (c > maybuy)
            {
                c = maybuy;
            }

        }
        else
        {
            if (c < 1)
            {
                c = 1;
            }
        }
        c = Math.Floor(c);
        if(!buy)
        {
            // On the sell panel the profit or loss text follows the chosen quantity.
            transform.Find(panel + "/LoseImage/LoseText").GetComponent<Text>().text = GetNum(c * (currentStock.currentPrice - currentStock.averageCost),true);
        }
        currentBuyNum = c;
        ipfield.text = GetNum(c);
    }

    /// <summary>
    /// true reloads the "Start" scene; false quits the application.
    /// </summary>
    public void ReStart(bool restart)
    {
        music.Play("UI操作按键音");
        if (restart)
        {
            SceneManager.LoadScene("Start");
        }
        else
        {
            Application.Quit();
        }
    }
    /// <summary>
    /// The asset is split on '*' with the first segment skipped. Each record holds '#' fields:
    /// name, win percent, chance percent, lose percent, an unused fifth field and hope. Records
    /// whose name equals the placeholder text tested below are left out.
    /// </summary>
    private void MakeMagicBoxConfig()
    {
        string[] st = Resources.Load<TextAsset>("Config/MagicBox").text.Split('*');
        for (int i = 1; i < st.Length; i++)
        {
            MagicBox magicBox = new MagicBox();
            string[] c = st[i].Split('#');
            magicBox.nickName = c[0];
            if (magicBox.nickName == "无")
            {
                continue;
            }
            magicBox.winShift = double.Parse(c[1].Replace("%", string.Empty));
            magicBox.chance = double.Parse(c[2].Replace("%", string.Empty));
            magicBox.loseShift = double.Parse(c[3].Replace("%", string.Empty));
            magicBox.hope = double.Parse(c[5]);
            mbox.Add(magicBox.nickName, magicBox);
        }

    }
    /// <summary>
    /// A held stock restored from the Stock1 to Stock7 slots replaces the config row with the same
    /// nickName; each slot is used at most once. For other rows, a base column of 20 gives
    /// startPrice 1000, minPrice 230 and maxPrice 6100, and shifts of 2% and 5% become minShift 2,
    /// maxShift 20, minPercent 6 and maxPercent 60.
    /// </summary>
    private void MakeStockConfig(bool save)
    {
        string[] st = Resources.Load<TextAsset>("Config/Stock").text.Split('*');
        Stock s1 = JsonUtility.FromJson(PlayerPrefs.GetString("Stock1"), typeof(Stock)) as Stock;
        Stock s2 = JsonUtility.FromJson(PlayerPrefs.GetString("Stock2"), typeof(Stock)) as Stock;
        Stock s3 = JsonUtility.FromJson(PlayerPrefs.GetString("Stock3"), typeof(Stock)) as Stock;
        Stock s4 = JsonUtility.FromJson(PlayerPrefs.GetString("Stock4"), typeof(Stock)) as Stock;
        Stock s5 = JsonUtility.FromJson(PlayerPrefs.GetString("Stock5"), typeof(Stock)) as Stock;
        Stock s6 = JsonUtility.FromJson(PlayerPrefs.GetString("Stock6"), typeof(Stock)) as Stock;
        Stock s7 = JsonUtility.FromJson(PlayerPrefs.GetString("Stock7"), typeof(Stock)) as Stock;
        bool f1 = true;
        bool f2 = true;
        bool f3 = true;
        bool f4 = true;
        bool f5 = true;
        bool f6 = true;
        bool f7 = true;
        for (int i = 1; i < st.Length; i++)
        {
            string[] cc = st[i].Split('#');
            Stock c = new Stock();
            c.id = cc[0];
            c.nickName = cc[1];
            bool need = true;
            if (s1 != null && c.nickName == s1.nickName && f1)
            {
                c = s1;
                need = false;
                f1 = false;
            }
            if (s2 != null && c.nickName == s2.nickName && f2)
            {
                c = s2;
                need = false;
                f2 = false;
            }
            if (s3 != null && c.nickName == s3.nickName && f3)
            {
                c = s3;
                need = false;
                f3 = false;
            }
            if (s4 != null && c.nickName == s4.nickName && f4)
            {
                c = s4;
                need = false;
                f4 = false;
            }
            if (s5 != null && c.nickName == s5.nickName && f5)
            {
                c = s5;
                need = false;
                f5 = false;
            }
            if (s6 != null && c.nickName == s6.nickName && f6)
            {
                c = s6;
                need = false;
                f6 = false;
            }
            if (s7 != null && c.nickName == s7.nickName && f7)
            {
                c = s7;
                need = false;
                f7 = false;
            }
            if (need)
            {
                c.startPrice = double.Parse(cc[2])*50;
                c.minPrice = c.startPrice * 0.23f;
                c.maxPrice = c.startPrice * 6.1f;
                c.minShift = float.Parse(cc[5].Replace("%", string.Empty));
                c.maxShift = float.Parse(cc[6].Replace("%", string.Empty))+15;
                c.attribute = cc[7] == "上涨";
                c.content = cc[8];
                // Only rows built from config are checked for the placeholder content, so a
                // restored stock is never dropped here.
                if (c.content == "无")
                {
                    continue;
                }
                c.minPercent = c.minShift * 3f;
                c.maxPercent = c.maxShift * 3f;
                c.currentPrice = c.startPrice;
            }
            // Stocks are keyed by content, so when two rows share a content the first one is kept.
            if (!stock.ContainsKey(c.content))
            {
                stock.Add(c.content, c);
            }
        }

    }
    /// <summary>
    /// Same '*' record format as the other configs, with the first segment skipped.
    /// </summary>
    private void MakeNickNameConfig()
    {
        string[] st = Resources.Load<TextAsset>("Config/NickName").text.Split('*');
        nicklist = new List<string>();
        for (int i = 1; i < st.Length; i++)
        {
            nicklist.Add(st[i]);
        }
    }
    /// <summary>
    /// Removes the name it returns so it cannot be drawn again; the list must not be empty.
    /// </summary>
    private string GetNickName()
    {
        int index = UnityEngine.Random.Range(0, nicklist.Count);
        string result = nicklist[index].Replace("\r\n", string.Empty);
        nicklist.RemoveAt(index);
        return result;
    }
    /// <summary>
    /// r joins the list as the player's entry with a large placeholder rank until UpdateRank sets a
    /// real one. Each config row is rank#name#gold, and rows with the placeholder name get random
    /// names.
    /// </summary>
    public void MakeRanklistConfig(bool save)
    {

        r = new Rank();
        r.nickName = save ? player.nickName : GetNickName();
        r.gold = player.currentGold;
        r.rank = 600000000;
        string[] st = Resources.Load<TextAsset>("Config/Ranklist").text.Split('*');
        rank = new List<Rank>();
        rank.Add(r);
        for (int i = 1; i < st.Length; i++)
        {
            string[] cc = st[i].Split('#');
            Rank c = new Rank();
            c.nickName = cc[1];
            if (c.nickName == "XXXX")
            {
                c.nickName = GetNickName();
            }
            c.gold = double.Parse(cc[2]);
            c.rank = double.Parse(cc[0]);
            rank.Add(c);
        }
    }
    /// <summary>
    /// Copies allGold into r first. State 1 switches the tab images and asks the parent HelloBmob
    /// for the player list; state 2 draws the local list. State 0 only updates r.gold.
    /// </summary>
    private void Ranklist(int state)
    {
        Image localImage = transform.Find("Ranklist/local").GetComponent<Image>();
        Image playerImage = transform.Find("Ranklist/player").GetComponent<Image>();
        r.gold = player.allGold;
        if(state==0)
        {

        }
        else if(state==1)
        {
            localImage.sprite =  Resources.Load<Sprite>("Config/Icon/世界富豪排行榜灰");
            playerImage.sprite = Resources.Load<Sprite>("Config/Icon/玩家排行榜蓝");
            this.GetComponentInParent<HelloBmob>().FindAllDeveloper();
        }
        else if(state==2)
        {
            localImage.sprite =  Resources.Load<Sprite>("Config/Icon/世界富豪排行榜蓝");
            playerImage.sprite = Resources.Load<Sprite>("Config/Icon/玩家排行榜灰");
            UpdateRank();
        }
    }
    /// <summary>
    /// With no argument it ranks the local list, which holds the same Rank objects as rank, so the
    /// ranks it assigns stay on them. With a list, the player's entry is the one whose id matches
    /// this device. Rows 0 to 9 show the richest entries; rows 10 to 12 show the entries around the
    /// player when the player is outside the top ten.
    /// </summary>
    private void UpdateRank(List<Rank> l=null)
    {
        bool local = true;
        Rank playerEntry = r;
        if (l == null)
        {
            l = rank.ToList();
        }
        else
        {
            local = false;
            playerEntry = l.FirstOrDefault(t => t.id == SystemInfo.deviceUniqueIdentifier);
        }
        bool isopen1 = true;
        bool isopen2 = true;
        bool isopen3 = true;
        // Sorted by gold, highest first, and only the first ten entries get a rank of position
        // plus one.
        l = l.OrderByDescending(t => t.gold).ToList();
        int textnum = -1;
        bool inTopTen = false;
        int selectIndex = 0;
        int length = 10;
        if (l.Count < 10)
        {
            length = l.Count;
        }
        double playerRankNum = r.rank;
        string playerNick = playerEntry == null? player.nickName : playerEntry.nickName;
        for (int i = 0; i < length; i++)
        {
            Rank entry = l[i];
            entry.rank = i + 1;
            textnum += 1;
            // Entries are matched by nickname, and the first top-ten match is highlighted; when no
            // entry was found by device id, r takes that entry's rank, gold and name.
            if (playerNick == entry.nickName)
            {
                inTopTen = true;
                playerRankNum = entry.rank;
                isopen1 = false;
                isopen2 = false;
                isopen3 = false;
                selectIndex = textnum;
                if (playerEntry == null)
                {
                    r.rank = entry.rank;
                    r.gold = entry.gold;
                    r.nickName = entry.nickName;
                }
            }
            UseText(transform.Find("Ranklist/Image/Ranklist"+textnum+"/rank").GetComponent<Text>(), GetNum(entry.rank));
            UseText(transform.Find("Ranklist/Image/Ranklist" + textnum + "/nickname").GetComponent<Text>(), entry.nickName);
            UseText(transform.Find("Ranklist/Image/Ranklist" + textnum + "/gold").GetComponent<Text>(), GetNum(entry.gold));
        }
        //第一纬度 是否满了十个人 第二纬度 最后一位数是不是小于10 第三纬度 最后一名是玩家本人 
        int playerIndex = 0;
        if (playerEntry == null)
        {
            playerEntry = l.FirstOrDefault(t => t.nickName == r.nickName);
            // IndexOf finds r by reference, which only makes sense for the local list that
            // contains r.
            playerIndex = l.IndexOf(r);
        }
        else
        {
            playerIndex = l.IndexOf(playerEntry);
        }
        if (playerIndex > 0)
        {
            playerRankNum = l[playerIndex].rank;
        }
        // The list has no entry for the player, so a tip explains that the ranking counts after a
        // year, and the extra rows stay hidden.
        if (playerEntry == null)
        {
            selectIndex = -1;
            ShowTip("游戏超过一年将会计入排行榜");
            isopen1 = false;
            isopen2 = false;
            isopen3 = false;
        }
        else
        {
            if (playerRankNum > 10 || (!inTopTen))
            {
                if (playerIndex != -1)
                {
                    // Needs playerIndex above zero to have an entry above. The check only excludes
                    // -1.
                    up = l[playerIndex - 1];
                    //可能为空
                    if (playerIndex > l.Count - 2)
                    {
                        // The player is last, so the row below stays hidden.
                        down = null;
                    }
                    else
                    {
                        down = l[playerIndex + 1];
                    }
                    textnum += 1;
                    if(!local)
                    { 
                        // On the online list, ranks come from position: for playerIndex 14 the
                        // entry above is 14th, the player 15th and the entry below 16th.
                        up.rank = playerIndex;
                    }
                    // At index 10 the entry above is the tenth top row, already shown, so row 10
                    // stays hidden.
                    if (playerIndex == 10)
                    {
                        isopen1 = false;
                    }
                    else
                    {
                        isopen1 = true;
                        UseText(transform.Find("Ranklist/Image/Ranklist" + textnum + "/rank").GetComponent<Text>(), GetNum(up.rank));
                        UseText(transform.Find("Ranklist/Image/Ranklist" + textnum + "/nickname").GetComponent<Text>(), up.nickName);
                        UseText(transform.Find("Ranklist/Image/Ranklist" + textnum + "/gold").GetComponent<Text>(), GetNum(up.gold));
                    }
                    textnum += 1;
                    playerEntry.rank = up.rank + 1;
                    selectIndex = textnum;
                    UseText(transform.Find("Ranklist/Image/Ranklist" + textnum + "/rank").GetComponent<Text>(), GetNum(playerEntry.rank));
                    UseText(transform.Find("Ranklist/Image/Ranklist" + textnum + "/nickname").GetComponent<Text>(), playerEntry.nickName);
                    UseText(transform.Find("Ranklist/Image/Ranklist" + textnum + "/gold").GetComponent<Text>(), GetNum(playerEntry.gold));
                    textnum += 1;
                    if (down != null)
                    {
                        if(!local)
                        {
                            down.rank = up.rank+2;
                        }
                        UseText(transform.Find("Ranklist/Image/Ranklist" + textnum + "/rank").GetComponent<Text>(), GetNum(down.rank));
                        UseText(transform.Find("Ranklist/Image/Ranklist" + textnum + "/nickname").GetComponent<Text>(), down.nickName);
                        UseText(transform.Find("Ranklist/Image/Ranklist" + textnum + "/gold").GetComponent<Text>(), GetNum(down.gold));
                        isopen3 = true;
                    }
                    else
                    {
                        isopen3 = false;
                    }
                }
                else
                {
                    selectIndex = -1;
                    isopen1 = false;
                    isopen2 = false;
                    isopen3 = false;
                }
            }
        }
        // Hides the top rows that have no entry when the list is shorter than ten.
        for (int i = 0; i < 10; i++)
        {
            transform.Find("Ranklist/Image/Ranklist" + i).gameObject.SetActive(i < length);
        }
        transform.Find("Ranklist/Image/Ranklist10").gameObject.SetActive(isopen1);
        transform.Find("Ranklist/Image/Ranklist11").gameObject.SetActive(isopen2);
        transform.Find("Ranklist/Image/Ranklist12").gameObject.SetActive(isopen3);
        FinishFind(selectIndex);
    }
    /// <summary>
    /// Highlights only the row at selectIndex. A value of -1 clears every highlight across all 13
    /// rows.
    /// </summary>
    private void FinishFind(int selectIndex)
    {
        // Rows 0 to 12 cover the ten top rows and the three neighbour rows.
        for(int i=0; i<=12 ; i++)
        {
            transform.Find("Ranklist/Image/Ranklist" + i + "/Selection").gameObject.SetActive(selectIndex==i);
        }
    }
    /// <summary>
    /// Draws the online ranking that playerlist holds, after Update sees finish.
    /// </summary>
    private void Finish()
    {
        UpdateRank(playerlist);
    }
    /// <summary>
    /// Two seconds after the Escape press that started it, the quit count goes back to zero.
    /// </summary>
    IEnumerator Wait()
    {
        yield return new WaitForSeconds(2);
        clickNum = 0;
    }
    /// <summary>
    /// Charts the last dayCount prices of currentStock, oldest first, with each point labelled by
    /// its day of the month. A shorter history draws zero points labelled "Null", and a stock with
    /// no history only shows a tip.
    /// </summary>
    public void DrawLine()
    {
        if(dichistory.ContainsKey(currentStock.nickName))
        {
            int num = dichistory[currentStock.nickName].Count;
            transform.Find("StackedLineGraph/seven").GetComponent<Button>().interactable = num >= 7;
            transform.Find("StackedLineGraph/fifteen").GetComponent<Button>().interactable = num >= 15;
            transform.Find("StackedLineGraph/thirty").GetComponent<Button>().interactable = num >= 30;
            if (num < dayCount)
            {
                ws.pointValues.Clear();
                wmg.xAxisLabels.Clear();
                // A 30-day window uses 10 ticks; 7 and 15 use one tick per day.
                wmg.xAxisNumTicks = dayCount == 30 ? 10 : dayCount;
                wmg.yAxisNumTicks = dayCount == 30 ? 10 : dayCount;
                for (int i = dayCount; i > 0; i--)
                {
                    ws.pointValues.Add(Vector2.zero);
                    wmg.xAxisLabels.Add("Null");
                }
                return;
            }
        }
        else
        {
            transform.Find("StackedLineGraph/seven").GetComponent<Button>().interactable = false;
            transform.Find("StackedLineGraph/fifteen").GetComponent<Button>().interactable = false;
            transform.Find("StackedLineGraph/thirty").GetComponent<Button>().interactable = false;
            ShowTip(currentStock.nickName + "还没有出现过");
            return;
        }
        List<double> list = dichistory[currentStock.nickName];
        int number = list.Count;
        Vector2 point = Vector2.zero;
        ws.pointValues.Clear();
        wmg.xAxisLabels.Clear();
        wmg.xAxisNumTicks = dayCount == 30 ? 10 : dayCount;
        wmg.yAxisNumTicks = dayCount == 30 ? 10 : dayCount;
        double max = list[number - dayCount];
        double min = list[number - dayCount];
        double value;
        for (int i = dayCount; i > 0; i--)
        {
            value = list[number - i];
            if (value > max)
            {
                max = value;
            }
            else if (value < min)
            {
                min = value;
            }
            point.y = (float)value;
            ws.pointValues.Add(point);
            wmg.xAxisLabels.Add(date.AddDays(-1*i+1).Day.ToString());
        }
        // The y axis gets 20% of the price range as margin on each side; prices from 900 to 1100
        // give an axis from 860 to 1140.
        float padding = ((float)(max - min)) * 0.2f;
        wmg.yAxisMinValue = (float)min - padding;
        wmg.yAxisMaxValue = (float)max + padding;
    }
}
