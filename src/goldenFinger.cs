/*
 * A passive ability; its Awake sets its ID to its class name.
 */
using UnityEngine;

public class goldenFinger : abstractAbility
{
    
    void Awake()
    {
        abilityID = "goldenFinger";
        casttype = abilityType.passive;
    }
}
