/*
 * An ability whose Awake sets only its ID and marks it as cast on call.
 */
using UnityEngine;

public class tidalCall : abstractAbility
{
    
    void Awake()
    {
        abilityID = "tidalCall";
        casttype = abilityType.onCall;
    }
}
