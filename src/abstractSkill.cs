using System;

/// <summary>
/// A skill a runic has by birth or from its equipment.
/// </summary>
[Serializable]
public class abstractSkill
{
    public string skillID;
    public float decayFactor = 1;

    public float calculateElementVitalityDecayAmount(float decay){
        return decay * decayFactor;
    }
}
