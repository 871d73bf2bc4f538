using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's data, read from StreamingAssets/atlas.json when the scene loads.
/// </summary>
public class runicsAtlas : MonoBehaviour
{
    /// <summary>
    /// [0..2] menu texts, [3 + d] the name of difficulty d.
    /// </summary>
    public static string[] UITextAtlas;
    public string[] uiTexts;
    public List<runicData> library;
    public List<equipmentData> allEquipmentsLibrary;
    /// <summary>
    /// One entry per level, indexed by level - 1.
    /// </summary>
    public List<levelData> allLevelDatas;
    public List<abstractKind> kinds;

    void Awake()
    {
        JsonUtility.FromJsonOverwrite(utils.ReadJsonData("atlas.json"), this);
        UITextAtlas = uiTexts;
    }

    public runicData getRunicData(string runicID){
        return library.Find(d => d.runicID == runicID);
    }
}
