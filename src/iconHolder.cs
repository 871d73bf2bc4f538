/*
 * Writes a kind's ID, count and level, or an ability's ID and level, into the icon's text.
 */
using UnityEngine;
using UnityEngine.UI;

public class iconHolder : MonoBehaviour
{
    public void generateIcon(abstractKind kind){
        GetComponent<Text>().text = kind.kindID + " " + kind.getCount() + "  L" + kind.kindLevel;
    }

    public void generateIcon(abstractAbility ability){
        GetComponent<Text>().text = ability.abilityID + "  L" + ability.skillLevel;
    }
}
