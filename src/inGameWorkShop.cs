using UnityEngine;

/// <summary>
/// The workshop panel; its items are, in order, attack, armor, health and attack speed.
/// </summary>
public class inGameWorkShop : MonoBehaviour
{
    public upgradeItem[] upgradeItems;

    public void onGameStart(){
        foreach(upgradeItem item in upgradeItems){
            item.onGameStart();
        }
    }

    public float getUpgradedAttack(){ return 1 + upgradeItems[0].getStat() / 100; }
    public float getUpgradedArmor(){ return 1 + upgradeItems[1].getStat() / 100; }
    public float getUpgradedHealth(){ return 1 + upgradeItems[2].getStat() / 100; }
    public float getUpgradedAttackSpeed(){ return 1 + upgradeItems[3].getStat() / 100; }
}
