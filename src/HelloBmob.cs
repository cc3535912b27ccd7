using System.Linq;
using UnityEngine;

/// <summary>
/// The online player rank list: FindAllDeveloper hands every uploaded row to ViewStock, and
/// UpdateRank uploads the player's rank under this device's id, replacing its earlier row.
/// </summary>
public class HelloBmob : MonoBehaviour
{
    public void FindAllDeveloper()
    {
        ViewStock vs = transform.Find("Stock").GetComponent<ViewStock>();
        BmobTable.FindAll(rows =>
        {
            vs.playerlist = rows.Select(row => JsonUtility.FromJson(row, typeof(Rank)) as Rank).ToList();
            vs.finish = true;
        });
    }

    public void UpdateRank(Rank r)
    {
        Rank row = new Rank { id = SystemInfo.deviceUniqueIdentifier, nickName = r.nickName, gold = r.gold, rank = r.rank };
        BmobTable.Save(row.id, JsonUtility.ToJson(row));
    }
}
