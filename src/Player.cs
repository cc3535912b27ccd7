/*
 * Serializable data record of player state, with default starting values; it has no methods.
 */
using System;
using UnityEngine;
[Serializable]
public class Player
{
    public string nickName = "学生233";

    public double weekIncome = 4000;
    public double weekPay = 2000;
    public double allGold = 66666;

    public Job job;
    public double currentGold = 133333;
    public string da = "9997";
    public string time;
    public float rose = 0.01f;
    public string cdk = "0";
    public int localRanklist;
    public int playerRanklist;
    public string address;
    public float cd;
    public double refreshCost;
    /// <summary>
    /// Starts as an empty string rather than null.
    /// </summary>
    public string alreadyChange = string.Empty;
    public bool endGame;
    public double nextAllGold = 1000000;
    public float addWeekincome = 1;
    public float addWeekPay = 1;
    /// <summary>
    /// Unlike the two fields above, which start at 1, this one starts at 0.
    /// </summary>
    public float addBoxFinish;
}
