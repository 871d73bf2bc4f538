using UnityEngine;

public enum StackType { replace, stackable }

/// <summary>
/// A status effect held by a runic. A stackable power of the same id adds its stacks to the one
/// held; any other replaces it.
/// </summary>
public class power : ScriptableObject
{
    public string id;
    public bool isDebuff;
    public StackType stacktype;
    public bool decayWithWave;
    public int stacks;
    public runic source;
    public runic owner;

    /// <summary>
    /// Sets the defaults; subclasses set their id before and their own flags after.
    /// </summary>
    protected void Awake()
    {
        stacktype = StackType.replace;
        decayWithWave = false;
    }

    public virtual void triggerEndOfSecond(){
        
    }

    /// <summary>
    /// The opposite form of this power; powers without one return null.
    /// </summary>
    public virtual power mirror(){
        return null;
    }

    public virtual Color getPowerIndicatorColor(){
        return Color.white;
    }

    public virtual float calculateDamageTaken(float amount){
        return amount;
    }

    public virtual float calculateDamageDealt(float amount){
        return amount;
    }

    public void removePower(){
        if(owner != null){
            owner.powers.Remove(this);
        }
    }
}
