/*
 * Buff power that caps each large hit at a tenth of the owner's maximum health, spending one stack
 * per capped hit.
 */
using UnityEngine;

public class absorb : power
{
    
    void Awake()
    {
        id = "Absorb";
        base.Awake();
        isDebuff = false;
        stacktype = StackType.stackable;
        decayWithWave = true;
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override void triggerEndOfSecond(){
        
    }

    public override Color getPowerIndicatorColor(){
        return Color.green;
    }

    public override float calculateDamageTaken(float amount){
        // With max health 200, a hit of 50 returns 20 and spends a stack, a hit of exactly 20 also
        // spends one, and a hit of 15 returns 15 at no cost.
        if(amount < owner.getMaxHealth() * 0.1f){
            return amount;
        }

        amount = owner.getMaxHealth() * 0.1f;
        stacks -= 1;
        if(stacks < 0){
            removePower();
        }
        return amount;
    }
}
