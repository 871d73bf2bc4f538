using UnityEngine;

public class regen : power
{
    
    void Awake()
    {
        id = "Regen";
        base.Awake();
        isDebuff = false;
    }

    /// <summary>
    /// Heals the owner by the stack count every second, up to the overheal cap.
    /// </summary>
    public override void triggerEndOfSecond(){
        if(owner != null){
            owner.heal(stacks);
        }
    }

    public override Color getPowerIndicatorColor(){
        return Color.green;
    }
}
