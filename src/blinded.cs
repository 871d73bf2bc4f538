/*
 * Stackable debuff that turns each hit its owner deals into 1 damage, spending a stack per hit.
 */
using UnityEngine;

public class blinded : power
{
    
    void Awake()
    {
        id = "Blinded";
        base.Awake();
        isDebuff = true;
        stacktype = StackType.stackable;
    }

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override Color getPowerIndicatorColor(){
        return Color.black;
    }

    public override float calculateDamageDealt(float amount){
        stacks -= 1;
        // Removal waits for a negative count, so 2 stacks blunt three hits.
        if(stacks<0){
            removePower();
        }
        return 1;
    }
}
