/*
 * Serializable player progress: souls, mines, tech tree and mining ability.
 */
using System;

[Serializable]
public class playerData
{
    public float souls;
    public float[] mines;
    public int[] techtree;
    public int miningAbility;
}
