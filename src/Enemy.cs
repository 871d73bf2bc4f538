/*
 * An enemy in a wave. While a battle runs, it strikes the runic the wave manager picks once a
 * second, for wave attack times strength. When its health first drops to zero or below, it reports
 * the takedown, may drop a spoil, and destroys itself.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public string enemyName;
    public bool isBoss = false;
    /// <summary>
    /// Multiplies the wave's attack and health.
    /// </summary>
    public float strength = 1;
    public float health;

    private float attackTimer = 0;
    private playerManager pm;
    private waveManager wm;

    void Awake()
    {
        pm = GameObject.Find("implicitPlayer").GetComponent<playerManager>();
        wm = pm.gamemanager.GetComponent<waveManager>();
    }

    // Hits a living runic on the board once a second.
    void Update()
    {
        if(!gameManager.inBattle){
            return;
        }
        attackTimer += Time.deltaTime;
        if(attackTimer < 1){
            return;
        }
        // The timer resets to zero, so any time past one second is dropped rather than carried
        // over.
        attackTimer = 0;
        runic target = wm.findTarget();
        if(target != null){
            target.loseHealth(wm.waveAttack * strength, true);
        }
    }

    public void takeDamage(float amount){
        // An enemy already at zero health ignores further hits, so each takedown is reported once.
        if(health <= 0){
            return;
        }
        health -= amount;
        if(health <= 0){
            pm.onTakeDown(isBoss);
            // The drop rate is a percent: at 25, a draw below 25 out of 100 gives one spoil.
            if(UnityEngine.Random.Range(0f, 100f) < pm.spoilsDropRate){
                pm.gainSpoil(1);
            }
            Destroy(gameObject);
        }
    }
}
