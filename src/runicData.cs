using System;

[Serializable]
public class runicData
{
    public string runicID;
    public int tier;
    public string[] classes;
    public string[] races;
    /// <summary>
    /// attack, armor, health, range, attack speed, mana: playerManager's index order.
    /// </summary>
    public float[] stats;
    public abstractSkill inherentSkill;
}
