using UnityEngine;
using UnityEngine.UI;
using static utils;

/// <summary>
/// A line of the enemy panel: name, attack and health of an enemy in the current wave.
/// </summary>
public class enemyInfo : MonoBehaviour
{
    private Enemy enemy;

    public void initialize(Enemy e, waveManager w){
        enemy = e;
        initialize(w);
    }

    public void initialize(waveManager w){
        GetComponent<Text>().text = enemy.enemyName + "  ATK " + floatToStr(w.waveAttack * enemy.strength, true, true)
            + "  HP " + floatToStr(w.waveHealth * enemy.strength, true, true);
    }
}
