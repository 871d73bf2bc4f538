/*
 * A passive ability; its Awake sets its ID to its class name.
 */
using UnityEngine;

public class flashingOrbAbility : abstractAbility
{
    
    void Awake()
    {
        abilityID = "flashingOrbAbility";
        casttype = abilityType.passive;
    }
}
