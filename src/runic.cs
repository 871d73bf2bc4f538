/*
 * A unit on the player's side. Awake looks up its runicData by runicID in playerManager's atlas.
 * Start computes stats and fills health. During a battle on a friendly grid, Update hits
 * waveManager's first enemy at a rate set by stats[4]. Stats are the data's base stats times star,
 * passed through playerManager's bonus and then its multiplier for the unit's class and race IDs.
 * Damage dealt and taken runs through each power in turn, and a click buys the unit from its shop
 * or selects it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's unit. Its stats come from its data by ID, scaled by star, then through the
/// player's bonuses from the workshop, the tech tree and the kinds.
/// </summary>
public class runic : MonoBehaviour
{
    /// <summary>
    /// Must be set before Awake runs, because Awake finds the data by it; an unknown ID gives null
    /// data and Awake fails at data.tier.
    /// </summary>
    public string runicID;
    public int tier;
    /// <summary>
    /// Multiplies every base stat in resetBaseStats, and is half of what isEquivalent compares.
    /// </summary>
    public int star = 1;
    public float xp = 1;
    /// <summary>
    /// When true, a click buys the unit through the shop on its parent instead of selecting it.
    /// </summary>
    public bool inShopOrLibrary = false;
    /// <summary>
    /// When null or not friendly, the unit neither attacks nor counts as waveManager's target.
    /// </summary>
    public baseGrid placedgrid;
    public abstractSkill inherentSkill;
    public equipmentData equipped1;
    /// <summary>
    /// attack, armor, health, range, attack speed, mana.
    /// </summary>
    public float[] stats = new float[6];
    /// <summary>
    /// Not clamped at zero by loseHealth; at or below zero, Update skips attacks.
    /// </summary>
    public float health;
    public List<power> powers = new List<power>();

    private float attackTimer = 0;
    private playerManager pm;
    private runicData data;

    void Awake()
    {
        pm = GameObject.Find("implicitPlayer").GetComponent<playerManager>();
        data = pm.theAtlas.getRunicData(runicID);
        tier = data.tier;
        inherentSkill = data.inherentSkill;
        gameObject.name = runicID;
    }

    void Start()
    {
        // Stats come first because getMaxHealth reads stats[2].
        resetBaseStats();
        health = getMaxHealth();
    }

    // Update is called once per frame
    void Update()
    {
        if(!gameManager.inBattle || placedgrid == null || !placedgrid.isFriendly || health <= 0){
            return;
        }
        attackTimer += Time.deltaTime;
        // An attack fires once attackTimer * speed reaches 1, so speed 2 attacks every 0.5 s;
        // speed 0 never attacks. Time beyond the threshold is dropped: with 0.3 s frames and speed
        // 2, attacks come every 0.6 s.
        if(attackTimer * stats[4] < 1){
            return;
        }
        // The timer resets even when no enemy is found, so that attack is spent.
        attackTimer = 0;
        Enemy target = pm.gamemanager.GetComponent<waveManager>().firstEnemy();
        if(target != null){
            float damage = stats[0];
            // Iterating over a copy keeps the loop valid if a power adds or removes powers while
            // it is running.
            foreach(power p in powers.ToArray()){
                damage = p.calculateDamageDealt(damage);
            }
            target.takeDamage(damage);
            // Reports the damage after the powers have adjusted it.
            pm.OnDamageDealt(damage);
        }
    }

    void OnMouseDown()
    {
        if(inShopOrLibrary){
            // The parent must carry a shop; shop makes its offers children of its own transform.
            transform.parent.GetComponent<shop>().buy(this);
        }else{
            pm.gamemanager.GetComponent<uiManager>().selectRunic(this);
        }
    }

    void OnDestroy()
    {
        pm.gamemanager.GetComponent<uiManager>().unSelectRunic(this);
    }

    public bool isEquivalent(runic r){
        // Excludes the unit itself, so a unit is never its own match.
        return r != this && isEquivalent(r.runicID, r.star);
    }

    public bool isEquivalent(string runicID, int star){
        return this.runicID == runicID && this.star == star;
    }

    /// <summary>
    /// Takes in the other unit's XP by the ratio; when consumed, the other unit leaves its grid and
    /// is destroyed.
    /// </summary>
    public void absorbXP(runic other, float ratio, bool consume){
        // For example, other.xp 4 and ratio 0.5 add 2; the other unit's xp is left as it was.
        xp += other.xp * ratio;
        if(consume){
            // The other unit leaves its grid before it is destroyed.
            if(other.placedgrid != null){
                other.placedgrid.loseObject(other);
            }
            Destroy(other.gameObject);
        }
    }

    public void resetStarsByStar(){
        resetBaseStats();
    }

    public void resetBaseStats(){
        string[] kinds = getKindIDs();
        // For example, base attack 3 at star 2 passes 6 to calcAttackBonus, and the result is
        // multiplied by calcAttackMult(1, kinds). Mana takes no multiplier. Current health is not
        // changed here.
        stats[0] = pm.calcAttackBonus(data.stats[0] * star, kinds) * pm.calcAttackMult(1, kinds);
        stats[1] = pm.calcArmorBonus(data.stats[1] * star, kinds) * pm.calcArmorMult(1, kinds);
        stats[2] = pm.calcHealthBonus(data.stats[2] * star, kinds) * pm.calcHealthMult(1, kinds);
        stats[3] = pm.calcRangeBonus(data.stats[3] * star, kinds) * pm.calcRangeMult(1, kinds);
        stats[4] = pm.calcAttackSpeedBonus(data.stats[4] * star, kinds) * pm.calcAttackSpeedMult(1, kinds);
        stats[5] = pm.calcManaBonus(data.stats[5] * star, kinds);
    }

    public float getMaxHealth(){
        return stats[2];
    }

    public List<abstractKind> getRunicClass(){
        // Kinds come out in atlas order; an ID repeated in data.classes still matches a kind only
        // once.
        return pm.theAtlas.kinds.FindAll(k => System.Array.IndexOf(data.classes, k.kindID) >= 0);
    }

    public List<abstractKind> getRunicRace(){
        return pm.theAtlas.kinds.FindAll(k => System.Array.IndexOf(data.races, k.kindID) >= 0);
    }

    private string[] getKindIDs(){
        // Classes first, then races: classes [a] and races [b, c] give [a, b, c].
        string[] kinds = new string[data.classes.Length + data.races.Length];
        data.classes.CopyTo(kinds, 0);
        data.races.CopyTo(kinds, data.classes.Length);
        return kinds;
    }

    public void addPower(power p){
        // A stackable duplicate only adds its stacks to the held power, and p is neither added nor
        // given an owner. Any other duplicate has removePower called on the held one before p is
        // added.
        power held = powers.Find(x => x.id == p.id);
        if(held != null){
            if(p.stacktype == StackType.stackable){
                held.stacks += p.stacks;
                return;
            }
            held.removePower();
        }
        p.owner = this;
        powers.Add(p);
    }

    public void endOfSecond(){
        foreach(power p in powers.ToArray()){
            p.triggerEndOfSecond();
        }
    }

    public void delayLoseHealth(float amount, float delay, runic source, bool throughPowers){
        // Unity ends the coroutine if this object is destroyed first.
        StartCoroutine(loseHealthAfter(amount, delay, throughPowers));
    }

    IEnumerator loseHealthAfter(float amount, float delay, bool throughPowers)
    {
        yield return new WaitForSeconds(delay);
        loseHealth(amount, throughPowers);
    }

    /// <summary>
    /// A hit taken; through its powers unless it bypasses them.
    /// </summary>
    public void loseHealth(float amount, bool throughPowers){
        // False skips every power, so the full amount is lost.
        if(throughPowers){
            foreach(power p in powers.ToArray()){
                amount = p.calculateDamageTaken(amount);
            }
        }
        health -= amount;
    }

    public void heal(float amount){
        // Caps at max health times overHealMax: max 100, overHealMax 1.5, health 140, heal 20
        // gives 150.
        health = Mathf.Min(health + amount, getMaxHealth() * pm.overHealMax);
    }
}
