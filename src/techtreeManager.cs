/*
 * Awake loads the nodes from techtree.json and makes one button per node; a click buys the next
 * level through playerManager.purchase and then saves. Levels are saved and restored as an int
 * array in node order. Each calc method folds every node with a given effect string, adding level
 * × value either to the passed value or to one stat index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tech tree: nodes from StreamingAssets/techtree.json, each bought level by level with souls
/// and ore. Every value it folds is left as given while all nodes are at level 0.
/// </summary>
public class techtreeManager : MonoBehaviour
{
    public List<abstractNode> nodes;
    public GameObject nodeButton;

    void Awake()
    {
        JsonUtility.FromJsonOverwrite(utils.ReadJsonData("techtree.json"), this);
        foreach(abstractNode n in nodes){
            GameObject b = Instantiate(nodeButton, transform);
            b.name = n.nodeID;
            // The foreach variable is fresh on each pass, so each button buys its own node.
            b.GetComponent<Button>().onClick.AddListener(() => buy(n));
            n.label = b.GetComponent<Text>();
            n.updateLabel();
        }
    }

    public void buy(abstractNode n){
        playerManager pm = GameObject.Find("implicitPlayer").GetComponent<playerManager>();
        // A node at max level returns before purchase, so nothing is charged.
        if(n.level >= n.maxLevel || !pm.purchase(n.soulCost, n.oreCost)){
            return;
        }
        n.level += 1;
        n.updateLabel();
        pm.savePlayerData();
    }

    public void setByIntArr(int[] levels){
        // A shorter array leaves the remaining nodes' levels as they were, and extra entries are
        // ignored; the order must match toIntArr.
        for(int i = 0; i < Mathf.Min(levels.Length, nodes.Count); i++){
            nodes[i].level = levels[i];
            nodes[i].updateLabel();
        }
    }

    public int[] toIntArr(){
        return nodes.ConvertAll(n => n.level).ToArray();
    }

    private float fold(string effect, float value){
        foreach(abstractNode n in nodes){
            if(n.effect == effect){
                // For example, two startingCash nodes at levels 2 and 1 with values 5 and 10 add
                // 20.
                value += n.level * n.value;
            }
        }
        return value;
    }

    private float[] foldStats(string effect, float[] stats){
        foreach(abstractNode n in nodes){
            if(n.effect == effect){
                // The array passed in is changed in place and returned; n.stat picks the index.
                stats[n.stat] += n.level * n.value;
            }
        }
        return stats;
    }

    public float calculateStartingCash(float cash){ return fold("startingCash", cash); }
    public float[] calcBonusStats(float[] stats){ return foldStats("bonusStats", stats); }
    public float[] calcStatsMult(float[] mults){ return foldStats("statsMult", mults); }
    /// <summary>
    /// The cast truncates toward zero.
    /// </summary>
    public int getPlayerMiningAbility(){ return (int)fold("miningAbility", 0); }
    public float getPlayerMiningEfficiency(){ return fold("miningEfficiency", 1); }
    public float calcSpoilDropRate(float rate){ return fold("spoilDropRate", rate); }
    public int calcSpoilLevel(int level){ return (int)fold("spoilLevel", level); }
    public float calcRunicUpgradeHaste(float haste){ return fold("upgradeHaste", haste); }
}
