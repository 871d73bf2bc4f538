/*
 * Debuff power whose end-of-second tick makes its owner lose health equal to its stacks through
 * delayLoseHealth, removing itself once stacks reach zero or below.
 */
using UnityEngine;

public class Bleed : power
{
    
    void Awake()
    {
        id = "Bleed";
        base.Awake();
        isDebuff = true;
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override void triggerEndOfSecond(){
        if(owner != null){
            owner.delayLoseHealth(stacks , 0.1f, source, true);
        }
        if(stacks <= 0){
            removePower();
        }
    }

    public override power mirror(){
        // Mirroring swaps it for a regen with the same stacks and source.
        regen regenPower = ScriptableObject.CreateInstance<regen>();
        regenPower.stacks = stacks;
        regenPower.source = source;
        return regenPower;
    }

    public override Color getPowerIndicatorColor(){
        return Color.red;
    }
}
