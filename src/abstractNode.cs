using System;
using UnityEngine.UI;

/// <summary>
/// A tech tree node: each level adds value to the effect it names (for stats, at index stat).
/// </summary>
[Serializable]
public class abstractNode
{
    public string nodeID;
    public string effect;
    public int stat;
    public float value;
    public int maxLevel;
    public float soulCost;
    public float[] oreCost;
    public int level;
    public Text label;

    public int getBonusWSLevel(){
        return level;
    }

    public void updateLabel(){
        label.text = nodeID + " L" + level + "/" + maxLevel + "  " + soulCost + " souls, ore " + string.Join(" ", oreCost);
    }
}
