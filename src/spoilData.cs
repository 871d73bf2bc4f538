/*
 * The kind and amount of one spoil, serializable for JSON data.
 */
using System;

public enum SpoilKind { Soul, MineI, MineII, MineIII, MineIV }

[Serializable]
public class spoilData
{
    public SpoilKind spoilKind;
    public float quantity;
}
