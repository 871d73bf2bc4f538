/*
 * Equipment the backpack puts on the selected runic, carrying a skill.
 */
using System;

[Serializable]
public class equipmentData
{
    public string equipmentID;
    public abstractSkill appliedSkill;
}
