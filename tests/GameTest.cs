using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the example's "Start" scene afresh, with empty saves and a fixed seed.</summary>
public abstract class GameTest
{
    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        BmobTable.Clear();
        Application.quit = false;
        UnityEngine.Random.InitState(1);
        Host.Start();
    }

    protected static ViewStock Vs => Host.Find("Stock").GetComponent<ViewStock>();
    protected static Player P => Vs.player;

    /// <summary>Runs typed commands, one a line, and returns the refusals.</summary>
    protected static string Run(params string[] commands)
    {
        return string.Concat(commands.Select(Host.Run));
    }

    protected static void NewGame(int role = 1)
    {
        Run("click Start/Re", "click SelectRole/Role" + role, "click SelectRole/StartGame");
    }

    protected static string TextOf(string path) => Host.Find(path).GetComponent<Text>().text;
    protected static string SpriteOf(string path) => Host.Find(path).GetComponent<Image>().sprite?.name;
    protected static bool Shown(string path) => Host.Find(path).gameObject.activeInHierarchy;

    /// <summary>The texts of the open dialogs, oldest first.</summary>
    protected static List<string> Tips()
    {
        Transform stock = Host.Find("Stock");
        return Enumerable.Range(0, stock.childCount).Select(stock.GetChild).Where(c => c.gameObject.name == "Dialog(Clone)")
            .Select(c => c.Find("Image/Text").GetComponent<Text>().text).ToList();
    }

    protected static string Tip() => Tips().LastOrDefault();

    /// <summary>The path of the shown stock row of that name.</summary>
    protected static string Row(string name)
    {
        for (int n = 1; n <= 7; n++)
        {
            if (TextOf("Stock/Node/StockNode(Clone)#" + n + "/NickName") == name) return "Stock/Node/StockNode(Clone)#" + n;
        }
        return null;
    }

    /// <summary>Buys an amount of the stock in the first row through its Buy panel; returns the stock.</summary>
    protected static Stock Buy(string amount, string row = "Stock/Node/StockNode(Clone)#1")
    {
        Stock st = StockNamed(TextOf(row + "/NickName"));
        Run("click " + row, "click " + row + "/sell_buy/Buy", "type Stock/BuyPanel/InputField " + amount, "click Stock/BuyPanel/Sure");
        return st;
    }

    protected static AudioSource Bg => GameObject.Find("Cube (1)").GetComponent<AudioSource>();

    /// <summary>ViewStock's private state, for setting up a case.</summary>
    protected static T Get<T>(string field) => (T)typeof(ViewStock).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Vs);

    protected static Stock StockNamed(string name) => Get<Dictionary<string, Stock>>("stock").Values.First(s => s.nickName == name);

    protected static DateTime Date => Get<DateTime>("date");

    /// <summary>Moves the calendar with the game's own test hook, so that the next refresh starts on that day.</summary>
    protected static void JumpTo(int year, int month, int day) => Vs.TestAddDay((new DateTime(year, month, day, 9, 30, 0) - Date).Days);
}
