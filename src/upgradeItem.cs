/*
 * Manages one upgrade track. Each entry in the price and stat arrays is one level, and the price
 * and stat texts show the next price and the current bonus. upgrade spends cash through
 * playerManager and raises the level. Every level change makes the player recompute runic stats. A
 * base level granted by the corresponding node at game start offsets where prices are read from.
 */
using UnityEngine;
using DG.Tweening;
using static runicsAtlas;
using static abstractAttribute;
using static utils;

using System.Linq.Expressions;
using UnityEngine.Events;
using DG.Tweening.Core.Easing;
using UnityEngine.UI;
using TMPro;


public class upgradeItem : MonoBehaviour
{
    public float[] cashrequired = { };
    public float[] stat = { };

    int baseLevel = 0;

    int currentlevel;

    int maxLevel;

    public TextMeshProUGUI priceText;
    public TextMeshProUGUI statsText;

    public abstractNode correspondingNode;

    private GameObject implicitPlayer;
    private playerManager pm;
    // Start is called before the first frame update
    void Start()
    {
       
        implicitPlayer = GameObject.Find("implicitPlayer");
        pm = implicitPlayer.GetComponent<playerManager>();

        setLevel(baseLevel);
        // setLevel runs before maxLevel is computed, so the following updateTexts call redraws the
        // texts with the real limit.
        maxLevel = cashrequired.Length - 1;
        updateTexts();
    }

    // Update is called once per frame
    void Update()
    {
    }
    public void onGameStart()
    {
        // The starting level comes from the node's bonus, and prices are then read relative to it.
        setBaseLevel(correspondingNode.getBonusWSLevel());
        setLevel(baseLevel);
    }

    private void updateTexts()
    {
        if(getRequiredCash() == -1)
        {
            priceText.text = "MAX";
        }
        else
        {
            priceText.text = "$ " + floatToStr(getRequiredCash(),true,true);
        }
       
        statsText.text = "+" + floatToStr(getStat(),true,true) + " %";
    }
    /// <summary>
    /// Cash is charged first; the level rises only if it is still below maxLevel.
    /// </summary>
    public void upgrade()
    {
        if (pm.useCash(getRequiredCash()))
        {
            if(currentlevel < maxLevel)
            setLevel(currentlevel + 1);
        }
    }

    public void setLevel(int level)
    {
        currentlevel = level;
        updateTexts();
        if(pm == null)
        {
            pm = GameObject.Find("implicitPlayer").GetComponent<playerManager>();
        }
        pm.updateRunicStats();
    }

    public void setBaseLevel(int level)
    {
        baseLevel = level;
    }

    public float getRequiredCash()
    {
        if(currentlevel < maxLevel)
        {
            // Reads the price relative to baseLevel; for example, baseLevel 2 at level 2 reads
            // cashrequired[1]. A return of -1 means the track is maxed, and updateTexts shows
            // "MAX".
            return cashrequired[(currentlevel + 1) - baseLevel];
        }
        else
        {
            return -1;
        }
    }

    public float getStat()
    {
        // Unlike prices, stats are indexed by the absolute level.
        return stat[currentlevel];
    }

    public void setPrice(float[] priceArr)
    {
        cashrequired = priceArr;
        maxLevel = cashrequired.Length - 1;
        updateTexts();
    }

    public void setStat(float[] statsArr)
    {
        stat = statsArr;
        // Overwrites the limit set by setPrice, so whichever of the two setters runs last decides
        // maxLevel.
        maxLevel = stat.Length - 1;
        updateTexts();
    }
}
