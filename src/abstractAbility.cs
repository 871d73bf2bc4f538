using UnityEngine;

public enum abilityType { onCall, passive }

/// <summary>
/// An ability granted by a kind; its level follows the kind's level, and 0 means inactive.
/// </summary>
public class abstractAbility : ScriptableObject
{
    public string abilityID;
    public int skillLevel = 0;
    public abilityType casttype = abilityType.passive;
    public float coolDown = 10;
    public float coolDownLeft = 10;

    public void doCoolDown(float seconds){
        coolDownLeft = Mathf.Max(0, coolDownLeft - seconds);
    }

    /// <summary>
    /// Called each time the kinds are counted while the ability has a level.
    /// </summary>
    public virtual void onGainedAbility(){
        
    }

    public virtual void onDisactivate(){
        coolDownLeft = coolDown;
    }

    public virtual float getRewardMultiplier(float ret){
        return ret;
    }
}
