/*
 * A passive ability; its Awake sets its ID to its class name.
 */
using UnityEngine;

public class goldenBoard : abstractAbility
{
    
    void Awake()
    {
        abilityID = "goldenBoard";
        casttype = abilityType.passive;
    }
}
