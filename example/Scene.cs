/*
 * Builds the objects the game's scripts look up from plain-text specs, then sets the values Unity
 * would load. Build makes the Canvas root with three scripts and fills it from the Canvas spec. It
 * puts the one Panel spec under both BuyPanel and SellPanel, adds 13 rank rows and two audio
 * roots, and sets the ViewStock fields. It then hands the StockNode and Dialog trees to Resources
 * as prefabs. Make walks each slash path and reuses children it already made, so later lines
 * extend earlier ones.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code what Unity would load from the "Start" scene and the Resources prefabs: the
/// objects the scripts look up, their components and the Inspector values.
/// </summary>
public static class Scene
{
    /// <summary>
    /// One object a line: its path, then its components. A leading "-" starts it hidden. Parents
    /// not listed are plain objects.
    /// </summary>
    private const string Canvas = @"
Start/Text Text
Start/Re Button
Start/Button Button
SelectRole/Role1 Button
SelectRole/Role2 Button
SelectRole/Role2/Selection
SelectRole/Role3 Button
SelectRole/StartGame Button
Stock ViewStock
Stock/Tip
Stock/MusicMute Image Button
Stock/Node
Stock/sell_buy/Buy Button
Stock/sell_buy/Sell Button
Stock/NewContentText Text
Stock/RolePanel/AddressImage Image
Stock/RolePanel/RefreshCostTip Text
Stock/RolePanel/RefreshButton Button
Stock/RolePanel/RefreshTime Text
Stock/RolePanel/BG/RoleHead Image
Stock/RolePanel/BG/Show Button
Stock/RolePanel/BG/RedPoint
Stock/RolePanel/Role1/Job Text
Stock/RolePanel/Role1/Time Text
Stock/RolePanel/Role1/Ranklist Text
Stock/RolePanel/Role1/Ranklist/View Button
Stock/RolePanel/Role2/Salary Text
Stock/RolePanel/Role2/Cost Text
Stock/RolePanel/Role2/AllGold Text
Stock/RolePanel/Role2/CurrentGold Text
-Stock/ShowRole
Stock/ShowRole/Image/InputField InputField
Stock/ShowRole/Image/InputField/Text Text
Stock/ShowRole/Change Button
Stock/ShowRole/CDK Button
-Stock/Ranklist
Stock/Ranklist/local Image Button
Stock/Ranklist/player Image Button
-Stock/StackedLineGraph WMG_Axis_Graph WMG_Series
Stock/StackedLineGraph/seven Button
Stock/StackedLineGraph/fifteen Button
Stock/StackedLineGraph/thirty Button
-Stock/BuyPanel
-Stock/SellPanel
Stock/SellPanel/LoseImage/LoseText Text
-Stock/End
Stock/End/Exit Button
Stock/End/Restart Button
Box/MagicBox Animator
Box/MagicBox/CostText Text
Box/MagicBox/NewContentText Text
Box/MagicBox/OpenBox Button
-Box/MagicBox/Yes Button
-Box/MagicBox/No Button
BG";

    private const string Panel = @"
InputField InputField
InputField/Text Text
AddButton Button
ReduceButton Button
Sure Button
Cancel Button
BUY Text";

    /// <summary>
    /// {0} takes Image/RanklistN; the Image parent is made on the first call and found again on the
    /// later ones.
    /// </summary>
    private const string Row = @"
{0}/rank Text
{0}/nickname Text
{0}/gold Text
{0}/Selection";

    private const string StockNode = @"
RoseImage Image
NickName Text
CurrentPrice Text
Rose Text
RosePrice Text
Count Text
AverageCost Text";

    private const string Dialog = @"
Image Image Button
Image/Text Text
Image/Close Button";

    public static void Build()
    {
        Application.version = "1.2";
        Transform canvas = Make(Root("Canvas", typeof(StartGame), typeof(Music), typeof(HelloBmob)), Canvas);
        Make(canvas.Find("Stock/BuyPanel"), Panel);
        Make(canvas.Find("Stock/SellPanel"), Panel);
        // i runs from 0 to 12, so there are 13 rows, Ranklist0 to Ranklist12, all under the same
        // Stock/Ranklist/Image.
        for (int i = 0; i <= 12; i++)
        {
            Make(canvas.Find("Stock/Ranklist"), string.Format(Row, "Image/Ranklist" + i));
        }
        Root("Cube", typeof(AudioSource));
        Root("Cube (1)", typeof(AudioSource));
        // These stand for Inspector values; the host runs the first frame only after Build
        // returns, so the scripts' Start already sees them.
        ViewStock vs = canvas.Find("Stock").GetComponent<ViewStock>();
        vs.wmg = canvas.Find("Stock/StackedLineGraph").GetComponent<WMG_Axis_Graph>();
        vs.ws = canvas.Find("Stock/StackedLineGraph").GetComponent<WMG_Series>();
        vs.dayCount = 7;
        vs.player = new Player();
        // Each prefab first becomes a scene root when it is made; AddPrefab takes it back out of
        // the roots, so it gets no frames and GameObject.Find does not see it.
        Resources.AddPrefab("Prefab/StockNode", Make(Root("StockNode", typeof(Button)), StockNode).gameObject);
        Resources.AddPrefab("Prefab/Dialog", Make(Root("Dialog", typeof(Button)), Dialog).gameObject);
    }

    private static Transform Root(string name, params Type[] components)
    {
        GameObject root = new GameObject(name);
        foreach (Type type in components)
        {
            root.AddComponent(type);
        }
        return root.transform;
    }

    /// <summary>Makes the objects of a spec under parent, and returns parent.</summary>
    private static Transform Make(Transform parent, string spec)
    {
        // RemoveEmptyEntries drops the empty line each spec gets from the line break after its
        // opening quote.
        foreach (string line in spec.Split('\n', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] words = line.TrimStart('-').Split(' ');
            Transform t = parent;
            foreach (string name in words[0].Split('/'))
            {
                // Reusing a child of the same name lets paths share parents; a parent never listed
                // is made here as a plain object.
                Transform child = t.Find(name);
                if (child == null)
                {
                    child = new GameObject(name).transform;
                    child.parent = t;
                }
                t = child;
            }
            foreach (string component in words.Skip(1))
            {
                // A component is named by its simple type name and looked up in the assembly that
                // holds Scene; First throws if no type matches.
                t.gameObject.AddComponent(typeof(Scene).Assembly.GetTypes().First(type => type.Name == component));
            }
            // A leading - hides only the last object of the path; the parents this line creates
            // stay active.
            t.gameObject.SetActive(!line.StartsWith("-"));
        }
        return parent;
    }
}
