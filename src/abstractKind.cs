using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A class or race synergy. Its level is the number of thresholds its count reaches, and every
/// effect below grows with that level.
/// </summary>
[Serializable]
public class abstractKind : IComparable<abstractKind>
{
    public string kindID;
    public int[] thresholds = { };
    /// <summary>
    /// The class name of the ability this kind grants, or empty.
    /// </summary>
    public string abilityID;
    public int statIndex;
    public float statBonus;
    public float statMult;
    public float globalBonus;
    public float overheal;
    public float haste;
    public float specialChance;
    public float specialFactor;
    public float heal;

    public HashSet<string> uniqueRunicIDs;
    public int kindLevel;
    private int count;

    public void incrementCount(){
        count += 1;
    }

    public int getCount(){
        return count;
    }

    public void calculateKindLevel(){
        kindLevel = 0;
        foreach(int t in thresholds){
            if(count >= t){
                kindLevel += 1;
            }
        }
    }

    public abstractKind makecopy(){
        abstractKind copy = (abstractKind)MemberwiseClone();
        copy.count = 0;
        copy.kindLevel = 0;
        return copy;
    }

    public abstractAbility getCorrespondingAbility(){
        if(kindLevel == 0 || string.IsNullOrEmpty(abilityID)){
            return null;
        }
        abstractAbility ability = (abstractAbility)ScriptableObject.CreateInstance(abilityID);
        ability.skillLevel = kindLevel;
        return ability;
    }

    public float calculateOverhealAmount(float overhealMax){
        return overhealMax + overheal * kindLevel;
    }

    public float[] calcGlobalStatsBonus(float[] stats){
        stats[statIndex] += globalBonus * kindLevel;
        return stats;
    }

    public float[] calcSpecialAttackChance(float[] chance){
        for(int i = 0; i < chance.Length; i++){
            chance[i] += specialChance * kindLevel;
        }
        return chance;
    }

    public float[] calcSpecialAttackFactor(float[] factor){
        for(int i = 0; i < factor.Length; i++){
            factor[i] += specialFactor * kindLevel;
        }
        return factor;
    }

    public float getStatsBonus(int index){
        return index == statIndex ? statBonus * kindLevel : 0;
    }

    public float getStatsMult(int index){
        return index == statIndex ? 1 + statMult * kindLevel : 1;
    }

    public float getHaste(){
        return haste * kindLevel;
    }

    /// <summary>
    /// Heals every runic on the board each second of battle, up to the overheal cap.
    /// </summary>
    public void endOfSecond(){
        if(heal * kindLevel <= 0){
            return;
        }
        playerManager pm = GameObject.Find("implicitPlayer").GetComponent<playerManager>();
        foreach(runic r in pm.ownedRunics){
            if(r.placedgrid != null && r.placedgrid.isFriendly){
                r.heal(heal * kindLevel);
            }
        }
    }

    /// <summary>
    /// Higher counts first, then by ID.
    /// </summary>
    public int CompareTo(abstractKind other){
        if(other.count != count){
            return other.count.CompareTo(count);
        }
        return string.Compare(kindID, other.kindID, StringComparison.Ordinal);
    }
}
