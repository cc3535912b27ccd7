// Stand-in for the Graph Maker chart (WMG_Axis_Graph, WMG_Series), a renderer: not Graph Maker. It
// holds the values ViewStock.DrawLine sets and draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class WMG_Axis_Graph : MonoBehaviour
{
    public List<string> xAxisLabels = new List<string>();
    public int xAxisNumTicks;
    public int yAxisNumTicks;
    public float yAxisMinValue;
    public float yAxisMaxValue;
}

public class WMG_Series : MonoBehaviour
{
    public List<Vector2> pointValues = new List<Vector2>();
}
