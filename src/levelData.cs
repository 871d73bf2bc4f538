using System;

[Serializable]
public class levelData
{
    /// <summary>
    /// Draw chance in percent of each tier, 1 to 5.
    /// </summary>
    public float[] chance;
    public float xpToNext;
}
