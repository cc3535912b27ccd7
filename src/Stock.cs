/*
 * Serializable data record for one stock: price limits, shift and percent ranges, holdings and
 * average cost.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
[Serializable]
public class Stock
{
    public string id;
    public string nickName;
    public double startPrice;
    public double minPrice;
    public double maxPrice;
    public float minShift;
    public float maxShift;
    public bool attribute;
    public string content;
    public float minPercent;
    public float maxPercent;
    public double currentPrice;
    public float rose;
    /// <summary>
    /// Unity scene references are kept beside the price data, tying each stock to its UI objects.
    /// </summary>
    public Image roseImage;
    public double rosePrice;
    public double count;
    public double averageCost;

    public Transform node;
}
