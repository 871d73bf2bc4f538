/*
 * Writes the selected runic's ID, star, equipment ID and six stats into the Text on this object,
 * and clears that text on deselect.
 */
using UnityEngine;
using UnityEngine.UI;
using static utils;

/// <summary>
/// Shows the selected runic's ID, star, equipment and stats.
/// </summary>
public class runicDisplayManager : MonoBehaviour
{
    public void updateDisplay(runic r){
        string[] names = { "ATK", "ARM", "HP", "RNG", "SPD", "MANA" };
        string text = r.runicID + " *" + r.star + (r.equipped1 != null ? " [" + r.equipped1.equipmentID + "]" : "");
        for(int i = 0; i < names.Length; i++){
            // floatToStr shortens and rounds, so 1500 shows as 1.5K.
            text += "  " + names[i] + " " + floatToStr(r.stats[i], true, true);
        }
        GetComponent<Text>().text = text;
    }

    public void loseSelected(){
        GetComponent<Text>().text = "";
    }
}
