/*
 * Buff power with id blindImmune that overrides no combat or timing hooks; it only sets its buff
 * flag and a black indicator color.
 */
using UnityEngine;

public class blindImmune : power
{
    
    void Awake()
    {
        id = "blindImmune";
        base.Awake();
        isDebuff = false;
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
}
