using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a battle's waves: a buffer, then a wave whose attack and health grow with its number and
/// whose enemies all spawn at its start, with the boss every bossEvery waves.
/// </summary>
public class waveManager : MonoBehaviour
{
    public static int waveNumber = 0;
    public float waveAttack;
    public float waveHealth;
    public float baseAttack = 1;
    public float baseHealth = 10;
    public float bufferTime = 10;
    public int bossEvery = 5;
    public List<GameObject> enemy;
    public GameObject bossEnemy;

    private List<Enemy> alive = new List<Enemy>();
    private int spawned;
    private float timer;
    private bool running = false;
    private bool buffering;
    private playerManager pm;
    private uiManager ui;

    void Start()
    {
        pm = GameObject.Find("implicitPlayer").GetComponent<playerManager>();
        ui = GetComponent<uiManager>();
    }

    // Update is called once per frame
    void Update()
    {
        if(!running){
            return;
        }
        alive.RemoveAll(e => e == null);
        if(buffering){
            timer += Time.deltaTime;
            ui.setProgressBar(timer / bufferTime, true);
            if(timer >= bufferTime){
                startWave();
            }
        }else if(alive.Count == 0){
            pm.endOfWave();
            buffering = true;
            timer = 0;
        }else if(findTarget() == null){
            GetComponent<gameManager>().endBattle();
        }else{
            ui.setProgressBar(1 - alive.Count / (float)spawned, false);
        }
    }

    public void startWaves(){
        waveNumber = 0;
        running = true;
        buffering = true;
        timer = 0;
    }

    public void stopWaves(){
        running = false;
        foreach(Enemy e in alive){
            if(e != null){
                Destroy(e.gameObject);
            }
        }
        alive.Clear();
    }

    private void startWave(){
        buffering = false;
        waveNumber += 1;
        waveAttack = baseAttack * waveNumber;
        waveHealth = baseHealth * waveNumber;
        // Each wave starts at full health, and powers that decay with the wave are gone.
        foreach(runic r in pm.ownedRunics){
            r.health = r.getMaxHealth();
            foreach(power p in r.powers.ToArray()){
                if(p.decayWithWave){
                    p.removePower();
                }
            }
        }
        foreach(GameObject e in enemy){
            spawn(e);
        }
        if(waveNumber % bossEvery == 0){
            spawn(bossEnemy);
        }
        spawned = alive.Count;
        ui.updateWaveInfo(this);
        ui.setProgressBar(0, false);
    }

    private void spawn(GameObject prefab){
        Enemy e = Instantiate(prefab, transform).GetComponent<Enemy>();
        e.health = waveHealth * e.strength;
        alive.Add(e);
    }

    public Enemy firstEnemy(){
        return alive.Find(e => e != null);
    }

    /// <summary>
    /// The first living runic on the board, or null.
    /// </summary>
    public runic findTarget(){
        foreach(runic r in pm.ownedRunics){
            if(r.placedgrid != null && r.placedgrid.isFriendly && r.health > 0){
                return r;
            }
        }
        return null;
    }
}
