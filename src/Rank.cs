/*
 * Plain ranking entry record, not marked Serializable; id defaults to "NPC".
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
public class Rank
{
    public string id = "NPC";
    public string nickName;
    public double gold;
    public double rank;
}
