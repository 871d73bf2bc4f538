/*
 * Sets a bar's fill from a fraction on its Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class healthBarManager : MonoBehaviour
{
    public void setHealthBar(float fraction){
        GetComponent<Image>().fillAmount = fraction;
    }
}
