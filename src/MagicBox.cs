/*
 * Serializable data record for a box: a name plus numeric tuning values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
[Serializable]
public class MagicBox
{
    public string nickName;
    public double chance;

    public double winShift;
    public double loseShift;
    public double hope;
}
