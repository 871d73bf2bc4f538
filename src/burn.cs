/*
 * Debuff power whose end-of-second tick makes its owner lose health equal to its stacks, then
 * halves the stacks, removing itself once they reach zero or below; mirroring yields a regen with
 * equal stacks.
 */
using UnityEngine;

public class burn : power
{
    
    void Awake()
    {
        id = "Burn";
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
            owner.delayLoseHealth(stacks , 0.1f, source, false);
        }
        // The health loss uses the count from before halving: 8 stacks deal 8, then 4 remain.
        stacks /= 2;
        if(stacks <= 0){
            removePower();
        }
    }

    public override power mirror(){
        regen regenPower = ScriptableObject.CreateInstance<regen>();
        regenPower.stacks = stacks;
        regenPower.source = source;
        return regenPower;
    }

    public override Color getPowerIndicatorColor(){
        return Color.red;
    }
}
