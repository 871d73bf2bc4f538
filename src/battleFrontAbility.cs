/*
 * A passive ability; its Awake sets its ID to its class name.
 */
using UnityEngine;

public class battleFrontAbility : abstractAbility
{
    
    void Awake()
    {
        abilityID = "battleFrontAbility";
        casttype = abilityType.passive;
    }
}
