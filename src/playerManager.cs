/*
 * Keeps the player's persistent resources (souls, five ore counts, mining ability, tech tree) and
 * per-battle state (cash, level, XP, population, score, spoils, owned runics), pushing most
 * changes to uiManager. Start wires up the atlas and managers, then a short coroutine loads
 * playerData.json, applies tech-tree values through reInitializePlayer and sets difficulty;
 * endOfWave writes the file again. updateKindsList tallies the kinds and races of runics on the
 * friendly grids into kindsList, which the calc stat methods, global effects and ability levels
 * then read. Acquiring runics merges pairs of equivalent copies into higher stars.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using TMPro;
using Excel;
using UnityEngine.UI;

public class playerManager : MonoBehaviour
{
    /// <summary>
    /// Battle currency; onGameStart and onGameEnd reset it to startingCash after the tech tree
    /// adjusts it.
    /// </summary>
    public float cash = 20;
    private float startingCash = 20;
    public float soul = 0;
    /// <summary>
    /// Persistent ore counts, indexed 0 to 4 by getMines, purchase and the spoil handler, and saved
    /// to playerData.json.
    /// </summary>
    public float[] mines = {0,0,0,0,0};//mine0~mine4
    /// <summary>
    /// Runics held this battle; checkCanAcquire caps their count at the total cell count of the
    /// spec and friendly grids.
    /// </summary>
    public ArrayList ownedRunics = new ArrayList();
    public ArrayList onStageRunics = new ArrayList();
    /// <summary>
    /// Base arrays stay untouched and are cloned before the tech tree folds into them, so each
    /// battle starts from the same values; slots are 0 attack, 1 armor, 2 health, 3 range, 4 attack
    /// speed, 5 mana, as the calc methods read them.
    /// </summary>
    private float[] baseBonusStatsFromTechtree = {0,0,0,0,0,0};
    private float[] baseStatsMultFromTechtree = {1,1,1,1,1,1};
    private float[] bonusStatsFromTechtree = {0,0,0,0,0,0};
    private float[] statsMultFromTechtree = {1,1,1,1,1,1};
    /// <summary>
    /// globalStatsFromKind is rebuilt from a clone of this base on each calculateGlobalEffect call,
    /// so kind bonuses never pile up across recounts.
    /// </summary>
    public float[] baseGlobalStatsFromKind = {0,0,0,0,0,0};
    public float[] globalStatsFromKind = {0,0,0,0,0,0};
    /// <summary>
    /// Maps kindID to a counted copy of that kind or race, rebuilt by updateKindsList.
    /// </summary>
    public Hashtable kindsList = new Hashtable();
    public float overHealMax = 1;

    public float readLimit = 1000000;

    public GameObject gamemanager;
    public inGameWorkShop ingameworkshop;
    private uiManager ui;
    public gameManager gm;
    public runic[] startRunics;


    public float wsBonusAttack;
    public float wsBonusAttackSpeed;
    public bool starupAcquired = false;
    public runicsAtlas theAtlas;
    public KnapsackPanel knapsackpanel;

    //in-game properties
    public int playerLevel = 1;
    public float xpUntilUpgrade = 12;
    public int basePopulation = 3;
    public float[] drawChance = {100,0,0,0,0};
    public int refreshCost = 1;
    public float score = 0;
    public runicsAtlas atlas;
    public techtreeManager ownedTechTree;
    /// <summary>
    /// Ore gained during the current battle only, kept apart from mines and cleared at battle start
    /// and end.
    /// </summary>
    public float[] minesAquired = {0,0,0,0,0};
    public float miningEfficiency = 1;
    public float gameStartTime = 0;
    public float totalDamage = 0;
    /// <summary>
    /// Static, so one best value is shared by every instance; calculateMDPS only lets it rise until
    /// a reset to 0.
    /// </summary>
    public static float maxDPS = 0;
    public List<abstractAbility> ownedAbilities;
    public List<string> potentialAbilities;
    public float elementVitality;

    public float baseSpoilsDropRate = 10;
    public float spoilsDropRate = 10;
    public int spoilLevel = 1;
    public float runicUpgradeHaste = 1;


    public float playerXP = 0;
    public int currentPopulation = 0;
    public GameObject playerXPBar;
    public int numSpoils = 0;
    public float soulsAquired = 0;
    /// <summary>
    /// Static value derived from the tech tree and written into the save file.
    /// </summary>
    public static int miningAbility;

    void Start()
    {
        playerLevel = 1;
        playerXP = 0;
        xpUntilUpgrade = 12;
        atlas = GameObject.Find("atlasManager").GetComponent<runicsAtlas>();

        ui = gamemanager.GetComponent<uiManager>();
        gm = gamemanager.GetComponent<gameManager>();

        // ui and gm are assigned first because the delayed coroutine calls both.
        StartCoroutine(loadPlayerDataAfterDelay(0.01f));


        gameStartTime = 0;
        addAllPotentialAbilities();
        playerXPBar.SetActive(false);
        setCurrentPopulation(0);
        soulsAquired = 0;
        minesAquired = new float[5];
    }

    //coroutine
    IEnumerator loadPlayerDataAfterDelay(float time)
    {
        // Order matters: the loaded tech-tree data must be in place before reInitializePlayer
        // derives mining and spoil values from it, and the UI refresh comes last so it shows the
        // loaded state.
        yield return new WaitForSeconds(time);
        //do work

        loadPlyaerData();
        ownedTechTree.gameObject.SetActive(false);
        reInitializePlayer();

        gm.setDifficulty(1);

        ui.updateAllInfo(this);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void updateKindsList(){
        // Counting restarts from an empty table on each call, so runics removed from the friendly
        // grids drop out of the tally.
        kindsList = new Hashtable();

        baseGrid[,] tempgrids = gm.friendlyGrids;
        // GetUpperBound is inclusive, hence the <= bounds in both loops.
        int M = tempgrids.GetUpperBound(0);
        int N = tempgrids.GetUpperBound(1);
        for (int x = tempgrids.GetLowerBound(0); x <= M; x++)
        {
            for (int y = tempgrids.GetLowerBound(1); y <= N; y++)
            {
                baseGrid tempgrid = tempgrids[x, y];
                if(tempgrid.placedObject != null){
                    runic tempRunic = tempgrid.placedObject.GetComponent<runic>();
                    if(tempRunic != null){
                        // A runic adds to a kind only once per distinct runicID: two Hunter copies
                        // sharing kind X call incrementCount on X once, and a Vanguard that also
                        // has X adds a second call.
                        foreach(abstractKind tempkind in tempRunic.getRunicClass()){
                            string tempid = tempkind.kindID;
                            if(kindsList.ContainsKey(tempid)){
                                abstractKind charkind = (abstractKind)kindsList[tempid];
                                if(!charkind.uniqueRunicIDs.Contains(tempRunic.runicID)){
                                    charkind.incrementCount();
                                    charkind.uniqueRunicIDs.Add(tempRunic.runicID);
                                }
                            }else{
                                // The first runic with a kind stores a copy with a fresh
                                // uniqueRunicIDs set; later runics only update that entry.
                                abstractKind newkind = tempkind.makecopy();
                                newkind.uniqueRunicIDs = new HashSet<string>();
                                newkind.incrementCount();
                                newkind.uniqueRunicIDs.Add(tempRunic.runicID);
                                kindsList[tempid] = newkind;
                            }
                        }

                        // Races share the same table and keys as classes, so a race and a class
                        // with one kindID count into a single entry.
                        foreach(abstractKind temprace in tempRunic.getRunicRace()){
                            string tempid = temprace.kindID;
                            if(kindsList.ContainsKey(tempid)){
                                abstractKind charkind = (abstractKind)kindsList[tempid];
                                if(!charkind.uniqueRunicIDs.Contains(tempRunic.runicID)){
                                    charkind.incrementCount();
                                    charkind.uniqueRunicIDs.Add(tempRunic.runicID);
                                }
                            }else{
                                abstractKind newkind = temprace.makecopy();
                                newkind.uniqueRunicIDs = new HashSet<string>();
                                newkind.incrementCount();
                                newkind.uniqueRunicIDs.Add(tempRunic.runicID);
                                kindsList[tempid] = newkind;
                            }
                        }
                    }
                }
            }
        }

        // Levels are computed only after every grid cell is counted, and each kind's ability is
        // gathered by abilityID for refreshOwnedAbilities.
        List<abstractKind> toUpdateKinds = new List<abstractKind>();
        Hashtable toUpdateAbilities = new Hashtable();
        foreach(string key in kindsList.Keys){
            abstractKind tempkind = (abstractKind)kindsList[key];
            tempkind.calculateKindLevel();
            toUpdateKinds.Add(tempkind);
            abstractAbility tempAbility = tempkind.getCorrespondingAbility();
            if(tempAbility != null){
                toUpdateAbilities.Add(tempAbility.abilityID, tempAbility);
            }
        }
        
        ui.updateKindsDisplayer(toUpdateKinds);
        // calculateGlobalEffect runs after the recount, so its folds see the newly counted kinds.
        calculateGlobalEffect();
        refreshOwnedAbilities(toUpdateAbilities);
    }

    public void calculateGlobalEffect(){
        // The overheal cap starts at 1 and passes through each kind in turn, with each
        // calculateOverhealAmount call receiving the previous result.
        float tempOverHealMax = 1;
        List<abstractAbility> allAbilities = new List<abstractAbility>();
        globalStatsFromKind = (float[])baseGlobalStatsFromKind.Clone();

        foreach(string key in kindsList.Keys){
            abstractKind tempkind = (abstractKind)kindsList[key];
            tempOverHealMax = tempkind.calculateOverhealAmount(tempOverHealMax);
            if(tempkind.getCorrespondingAbility() != null){
                allAbilities.Add(tempkind.getCorrespondingAbility());
            }
            globalStatsFromKind = tempkind.calcGlobalStatsBonus(globalStatsFromKind);
        }
        overHealMax = tempOverHealMax;
    }

    public void endOfWave(){
        savePlayerData();
    }

    public void endOfSecond(){
        // Per-second work happens only while gameManager.inBattle is set.
        if(gameManager.inBattle){
            //updateMDPS
            maxDPS = calculateMDPS();
            ui.updateMDPSInfo(maxDPS);

            //do ability cooldowns
            foreach(abstractAbility aba in ownedAbilities){
                // Only leveled abilities that are not cast on call tick down, by 1 per call.
                if(aba.casttype != abilityType.onCall && aba.skillLevel > 0){
                    aba.doCoolDown(1);
                }
            }

            foreach(abstractKind kind in kindsList.Values){
                kind.endOfSecond();
            }
        }
    }

    public void getMines(int type, float amount, bool inBattle = true){
        // Types outside 0 to 4 are logged and ignored, and amounts of zero or less change nothing.
        if(type<0 || type>4){
            Debug.Log("Invalid mine type");
            return;
        }
        if(amount > 0){
            mines[type] += amount;
            ui.updateMinesInfo(mines);
            if(inBattle){
                // Score scales with ore tier and wave, then addScore multiplies it by difficulty:
                // 3 ore of type 2 in wave 4 at difficulty 1 add 3*3*4 = 36.
                addScore(amount * (type + 1) * waveManager.waveNumber);
                minesAquired[type] += amount;
            }
        }
        
    }

    public void getCash(float amount){
        cash += amount;
        ui.updateCashInfo(cash);
    }

    public void setCash(float amount){
        cash = amount;
        ui.updateCashInfo(cash);
    }

    public void getSoul(float amount, bool inBattle = true){
        soul += amount;
        // Passing inBattle as false, as spoils do, adds souls without counting them in
        // soulsAquired.
        if(inBattle){
            soulsAquired += amount;
        }
        ui.updateSoulInfo(soul);
    }

    public bool useSoul(float amount){
        // -1 is refused outright; any other amount is spent only when soul covers it.
        if(amount == -1){
            return false;
        }
        if(soul >= amount){
            soul -= amount;
            ui.updateSoulInfo(soul);
            return true;
        }else{
            return false;
        }
    }

    /// <summary>
    /// Souls and every ore type are checked first, so a failed purchase spends nothing; then souls
    /// and each ore type are deducted in index order.
    /// </summary>
    public bool purchase(float soul, float[] mines){
        if(!canAfford(soul, mines)){
            return false;
        }
        this.soul -= soul;
        ui.updateSoulInfo(this.soul);
        for(int i=0; i<this.mines.Length; i++){
            this.mines[i] -= mines[i];
        }
        ui.updateMinesInfo(this.mines);
        return true;
    }

    public bool canAfford(float soul, float[] mines){
        
        if(this.soul < soul){
            return false;
        }

        // The loop runs over this.mines, so the mines argument needs at least five entries.
        for(int i=0; i<this.mines.Length; i++){
            if(this.mines[i] < mines[i]){
                return false;
            }
        }
        return true;
    }

    public bool canAffordSoul(float soul){
        
        if(this.soul < soul){
            return false;
        }

        return true;
    }

    public bool canAffordMine(float mines, int mineType){
        
        // An out-of-range ore type returns false instead of indexing past the array.
        if(mineType >= this.mines.Length || mineType<0){
            return false;
        }

        if(this.mines[mineType] < mines){
            return false;
        }

        return true;
    }

    public bool useCash(float amount){
        if(amount == -1){
            return false;
        }
        if(cash >= amount){
            cash -= amount;
            ui.updateCashInfo(cash);
            return true;
        }else{
            return false;
        }
    }

    public bool canUseCash(float amount){
        if(amount == -1){
            return false;
        }
        if(cash >= amount){
            return true;
        }else{
            return false;
        }
    }

    public float calculateStartingCash(float basestartingCash){
        // Starting cash is whatever the tech tree makes of the base value; this overload changes
        // no state itself.
        basestartingCash = ownedTechTree.calculateStartingCash(basestartingCash);
        return basestartingCash;
    }
    public float calculateStartingCash(){
        float newCash = calculateStartingCash(startingCash);
        // Unlike the overload above, this one also applies the result as current cash.
        setCash(newCash);
        return newCash;
    }

    //Called when battle starts
    public void onGameStart(){
        ingameworkshop.onGameStart();
        setScore(0);
        setCash(calculateStartingCash(startingCash));//This process must go after inGameWorkShop.onGameStart() is called
        // The clones keep the base arrays at their defaults, so the tech tree's bonuses are
        // computed anew each battle rather than stacking on the last battle's result.
        bonusStatsFromTechtree = ownedTechTree.calcBonusStats((float[])baseBonusStatsFromTechtree.Clone());
        statsMultFromTechtree = ownedTechTree.calcStatsMult((float[])baseStatsMultFromTechtree.Clone());
        acquireStartingRunics();
        gameStartTime = Time.time;
        setTotalDamage(0);
        maxDPS = 0;
        knapsackpanel.removeAllItems();
        playerXPBar.SetActive(true);
        // setLevel(1) reads allLevelDatas[0] for the draw chances and the first XP threshold.
        setLevel(1);
        setXP(0);
        ui.updataPlayerXPandLevel(this);
        setCurrentPopulation(0);
        setRefreshCost(1);
        setSpoil(0);
        soulsAquired = 0;
        minesAquired = new float[5];
        reInitializePlayer();
    }

    public void onGameEnd(){
        // Only cash, score, damage, DPS and the battle tallies reset here; level, XP, population
        // and spoils are reset by onGameStart.
        setCash(calculateStartingCash(startingCash));
        setScore(0);
        setTotalDamage(0);
        playerXPBar.SetActive(false);
        maxDPS = 0;
        soulsAquired = 0;
        minesAquired = new float[5];
    }

    public void acquireStartingRunics(){
        // Setting runicID on the startRunics[0] template before Instantiate gives each clone that
        // ID; both starting runics skip checkCanAcquire and go straight to the first free grid
        // cell.
        startRunics[0].runicID = "Hunter";startRunics[0].inShopOrLibrary = false;runic tempruna = Instantiate(startRunics[0], new Vector3(-25, 5, -0.2f), Quaternion.identity);tempruna.transform.localScale = new Vector3(3.2f,3.2f,0.1f);acceptByProperGrid(tempruna);ownedRunics.Add(tempruna);
        startRunics[0].runicID = "Vanguard";startRunics[0].inShopOrLibrary = false;tempruna = Instantiate(startRunics[0], new Vector3(-25, 5, -0.2f), Quaternion.identity);tempruna.transform.localScale = new Vector3(3.2f,3.2f,0.1f);acceptByProperGrid(tempruna);ownedRunics.Add(tempruna);
    }

    public bool acquireRunic(runic r){
        if(!checkCanAcquire()){
            return false;
        }

        r.inShopOrLibrary = false;
        // Star-1 runics add no score; others add (tier + star)^star * wave before difficulty, so
        // tier 2 star 2 in wave 3 gives 4^2*3 = 48.
        if(r.star != 1){
            addScore(Mathf.Pow(r.tier + r.star, r.star) * waveManager.waveNumber);
        }
        ownedRunics.Add(r);
        return true;
    }

    public bool acquireRunic(string runicID){
        if(!checkCanAcquire()){
            return false;
        }

        //instantiate
        startRunics[0].runicID = runicID;
        startRunics[0].inShopOrLibrary = false;
        runic tempruna = Instantiate(startRunics[0], new Vector3(-25, 5, -0.2f), Quaternion.identity);
        tempruna.transform.localScale = new Vector3(3.2f,3.2f,0.1f);
        ownedRunics.Add(tempruna);

        //find equivalent
        if(starupAcquired){
            int i = 2;
            while(findEquivalents(runicID, i)){
                i++;
            }
            tempruna.star = i;
            // Cleared so the next acquisition keeps its own star unless another merge sets the
            // flag again.
            starupAcquired = false;
        }

        acceptByProperGrid(tempruna);
        return true;
    }

    public bool checkCanAcquire(string runicID){
        // This check has side effects: a matching star-1 pair is destroyed first, which frees
        // room, so the capacity limit is tested only when no pair exists.
        if(!findEquivalents(runicID, 1)){
            if(ownedRunics.Count >= (gm.specGrids.Length + gm.friendlyGrids.Length)){
                return false;
            }
        }
        return true;
    }

    public bool checkCanAcquire(runic r){
        // Merges equivalents into r first; only when no merge happens must there be free capacity
        // plus spare population or spec room.
        if(!findEquivalents(r)){
            if(!checkCanAcquire()){
                return false;
            }
        }
        // resetStarsByStar runs on every successful check, merged or not.
        r.resetStarsByStar();
        return true;
    }

    public bool checkCanAcquire(){
        // Length of a 2D array counts all its cells, so capacity is the number of spec cells plus
        // friendly cells.
        if(ownedRunics.Count >= (gm.specGrids.Length + gm.friendlyGrids.Length)){
            return false;
        }
        return (hasSparePopulation() || hasSpareSpec());
    }

    public bool hasSpareSpec(){
        baseGrid[,] tempgrids = gm.specGrids;
        int M = tempgrids.GetUpperBound(0);
        int N = tempgrids.GetUpperBound(1);

        for (int x = tempgrids.GetLowerBound(0); x <= M; x++)
        {
            for (int y = tempgrids.GetLowerBound(1); y <= N; y++)
            {
                if(tempgrids[x,y].placedObject == null){
                    return true;
                }
            }
        }
        return false;
    }

    public bool acceptByProperGrid(runic r){
        // Spec grids fill first, scanning from the last row and column backward (in a 2x3 grid,
        // [1,2] before [0,0]); friendly grids are tried only when every spec cell is taken, and
        // false means there is no free cell anywhere.
        for(int i=gm.specGrids.GetLength(0)-1; i>=0; i--){
            for(int j=gm.specGrids.GetLength(1)-1; j>= 0; j--){
                if(gm.specGrids[i,j].placedObject==null){
                    gm.specGrids[i,j].acceptObject(r);
                    return true;
                }
            }
        }
        for(int i=gm.friendlyGrids.GetLength(0)-1; i>=0; i--){
            for(int j=gm.friendlyGrids.GetLength(1)-1; j>=0; j--){
                if(gm.friendlyGrids[i,j].GetComponent<baseGrid>().placedObject==null){
                    gm.friendlyGrids[i,j].GetComponent<baseGrid>().acceptObject(r);
                    return true;
                }
            }
        }
        return false;
    }

    public void updateRunicStats(){
        foreach(runic r in ownedRunics){
            r.resetBaseStats();
        }
    }

    public float[] calcSpecialAttackChance(float[] chance, string[] kinds){
        // Kinds absent from kindsList are skipped, and each present one transforms the chance
        // array in turn.
        foreach(string s in kinds){
            if(kindsList.ContainsKey(s)){
                chance = ((abstractKind)kindsList[s]).calcSpecialAttackChance(chance);
            }
        }
        return chance;
    }

    public float[] calcSpecialAttackFactor(float[] factor, string[] kinds){
        foreach(string s in kinds){
            if(kindsList.ContainsKey(s)){
                factor = ((abstractKind)kindsList[s]).calcSpecialAttackFactor(factor);
            }
        }
        return factor;
    }

    public float calcAttackBonus(float attack, string[] kinds){
        // Additive bonuses sum the tech tree, the global kind bonus and each listed kind: a base
        // of 10 with 2, 1 and 3 gives 16, and missing kinds add 0.
        float newatk = attack + bonusStatsFromTechtree[0] + globalStatsFromKind[0];
        foreach(string s in kinds){
            newatk += getStatsBonusFromKind(s, 0);
        }
        return newatk;
    }

    public float calcAttackMult(float mult, string[] kinds){
        // Multipliers compound: the tech tree, each listed kind (missing ones give 1) and the
        // workshop's attack upgrade.
        float newratio = mult * statsMultFromTechtree[0];
        foreach(string s in kinds){
            newratio *= getStatsMultFromKind(s, 0);
        }

        newratio *= ingameworkshop.getUpgradedAttack();
        return newratio;
    }

    public float calcArmorBonus(float armor, string[] kinds){
        float newarmor = armor + bonusStatsFromTechtree[1] + globalStatsFromKind[1];
        foreach(string s in kinds){
            newarmor += getStatsBonusFromKind(s, 1);
        }
        return newarmor;
    }

    public float calcArmorMult(float mult, string[] kinds){
        float newratio = mult * statsMultFromTechtree[1];
        foreach(string s in kinds){
            newratio *= getStatsMultFromKind(s, 1);
        }
        newratio *= ingameworkshop.getUpgradedArmor();
        return newratio;
    }

    public float calcHealthBonus(float health, string[] kinds){
        float newhealthh = health + bonusStatsFromTechtree[2] + globalStatsFromKind[2];
        foreach(string s in kinds){
            newhealthh += getStatsBonusFromKind(s, 2);
        }
        return newhealthh;
    }

    public float calcHealthMult(float mult, string[] kinds){
        
        float newratio = mult * statsMultFromTechtree[2];
        foreach(string s in kinds){
            newratio *= getStatsMultFromKind(s, 2);
        }
        newratio *= ingameworkshop.getUpgradedHealth();
        return newratio;
    }

    public float calcRangeBonus(float range, string[] kinds){
        float newrange = range + bonusStatsFromTechtree[3] + globalStatsFromKind[3];
        foreach(string s in kinds){
            newrange += getStatsBonusFromKind(s, 3);
        }
        return newrange;
    }

    public float calcRangeMult(float mult, string[] kinds){
        // Range multipliers include no workshop factor, unlike attack, armor, health and attack
        // speed.
        float newratio = mult * statsMultFromTechtree[3];
        foreach(string s in kinds){
            newratio *= getStatsMultFromKind(s, 3);
        }
        return newratio;
    }

    public float calcAttackSpeedBonus(float attackSpeed, string[] kinds){
        float newattackSpeed = attackSpeed + bonusStatsFromTechtree[4] + globalStatsFromKind[4];
        foreach(string s in kinds){
            newattackSpeed += getStatsBonusFromKind(s, 4);
        }
        return newattackSpeed;
    }

    public float calcAttackSpeedMult(float mult, string[] kinds){
        float newratio = mult * statsMultFromTechtree[4];
        foreach(string s in kinds){
            newratio *= getStatsMultFromKind(s, 4);
        }
        newratio *= ingameworkshop.getUpgradedAttackSpeed();
        return newratio;
    }

    public float calcManaBonus(float mana, string[] kinds){
        float newmana = mana + bonusStatsFromTechtree[5] + globalStatsFromKind[5];
        foreach(string s in kinds){
            newmana += getStatsBonusFromKind(s, 5);
        }
        return newmana;
    }

    public bool findEquivalents(runic r){

        // The first equivalent is held in a; the second completes a pair, so both leave
        // ownedRunics with their XP absorbed into r, r gains a star, and the recursion keeps
        // merging while another pair is found.
        runic a = null;
        foreach(runic r1 in ownedRunics){
            if(r1.isEquivalent(r)){
                if(a == null){
                    a = r1;
                }else{
                    ownedRunics.Remove(a);
                    r.absorbXP(a, 1f, true);
                    ownedRunics.Remove(r1);
                    r.absorbXP(r1, 1f, true);
                    starupAcquired = true;
                    r.star += 1;
                    while(findEquivalents(r)){

                    }
                    // Returning straight after the removals keeps the foreach enumerator from
                    // advancing over the changed ArrayList.
                    return true;
                }
            }
        }
        return false;
    }

    public bool findEquivalents(string runicID, int star){

        // Only one pair is handled per call: both runics leave ownedRunics and their grids and are
        // destroyed with no XP carried over, and starupAcquired tells acquireRunic(string) to keep
        // climbing stars.
        runic a = null;
        foreach(runic r in ownedRunics){
            
            if(r.isEquivalent(runicID, star)){
                
                if(a == null){
                    a = r;
                }else{
                    ownedRunics.Remove(a);
                    a.placedgrid.loseObject(a);
                    Destroy(a.gameObject);
                    ownedRunics.Remove(r);
                    r.placedgrid.loseObject(r);
                    Destroy(r.gameObject);
                    starupAcquired = true;
                    return true;
                }
            }
        }
        return false;
    }

    public void loadPlyaerData(){
        playerData p = JsonUtility.FromJson<playerData>(utils.ReadJsonData("playerData.json"));
        // The saved mines array replaces the field outright, and getMines indexes it 0 to 4.
        mines = p.mines;
        soul = p.souls;
        miningAbility = p.miningAbility;
        // The tech tree loads last here; reInitializePlayer, called afterwards by the coroutine,
        // derives player values from it.
        ownedTechTree.setByIntArr(p.techtree);

    }

    public void savePlayerData(){
        // reInitializePlayer runs first so the saved miningAbility matches the current tech tree.
        reInitializePlayer();
        playerData pd = new playerData{
            souls = soul,
            mines = mines,
            techtree = ownedTechTree.toIntArr(),
            miningAbility = miningAbility,
        };
        string jsondata = JsonUtility.ToJson(pd);
        // A StreamWriter opened with a path overwrites the whole file; only souls, ore, tech tree
        // and mining ability persist.
        using(StreamWriter writer = new StreamWriter(Application.streamingAssetsPath + "/" + "playerData.json")){
            writer.WriteLine(jsondata);
            writer.Close();
            writer.Dispose();
        }
    }

    public void reInitializePlayer(){
        miningAbility = ownedTechTree.getPlayerMiningAbility();
        miningEfficiency = ownedTechTree.getPlayerMiningEfficiency();
        spoilsDropRate = ownedTechTree.calcSpoilDropRate(baseSpoilsDropRate);
        spoilLevel = ownedTechTree.calcSpoilLevel(1);
        runicUpgradeHaste = ownedTechTree.calcRunicUpgradeHaste(1);
    }

    public string ReadData()
	{
		string jsondata;
		// Returns the raw text of the same file that savePlayerData writes.
		using(StreamReader reader = File.OpenText(Application.streamingAssetsPath + "/" + "playerData.json"))
		{
			jsondata = reader.ReadToEnd();
			reader.Close();
		}
		return jsondata;
	}

    //this method is called on each runic on defeat (take damage)
    public void onTakeDown(bool isBoss = false){
        // Bosses grant a random backpack equipment, 10 x wave score and a free next shop refresh;
        // normal takedowns give 1 x wave score and 1 XP, both scores before the difficulty
        // multiplier.
        if(isBoss){
            getRandomEquipmentInBP();
            addScore(10 * waveManager.waveNumber);
            setRefreshCost(0);
        }else{
            addScore(1 * waveManager.waveNumber);
            addXP(1);
        }
    }

    public void getRandomRunicInBP(){
        int lb = theAtlas.library.Count;
        // Random.Range with ints excludes the maximum, so i spans 0 to Count-1.
        int i = UnityEngine.Random.Range(0,lb);

        runicData ru = theAtlas.library[i];
        knapsackpanel.getItem(ru);

    }

    public void getRandomEquipmentInBP(){
        int lb = theAtlas.allEquipmentsLibrary.Count;
        int i = UnityEngine.Random.Range(0,lb);

        equipmentData ru = theAtlas.allEquipmentsLibrary[i];
        knapsackpanel.getItem(ru);
    }

    public void addScore(float score){
        // Every score gain passes through difficulty here, while setScore writes the raw value.
        setScore(this.score + score * gm.difficulty);
    }

    public void setScore(float score){
        this.score = score;
        ui.updateScoreInfo(this.score);
    }

    public int getCountLevel(string kindID){
        if(kindsList.ContainsKey(kindID)){
            return ((abstractKind)kindsList[kindID]).kindLevel;
        }else{
            return 0;
        }
    }

    public float getStatsBonusFromKind(string kindID, int statIndex){
        if(kindsList.ContainsKey(kindID)){
            return ((abstractKind)kindsList[kindID]).getStatsBonus(statIndex);
        }else{
            return 0f;
        }
    }

    public float getStatsMultFromKind(string kindID, int statIndex){
        if(kindsList.ContainsKey(kindID)){
            return ((abstractKind)kindsList[kindID]).getStatsMult(statIndex);
        }else{
            // Missing kinds yield 1 here and 0 from the bonus lookup, the neutral values for the
            // product and the sum they feed.
            return 1f;
        }
    }

    public float getHasteBonus(string[] kinds){
        float newHasteBonus = 0;
        foreach(string kindID in kinds){
            newHasteBonus += getHasteFromKind(kindID);
        }
        return newHasteBonus;
    }

    public float getHasteFromKind(string kindID){
        if(kindsList.ContainsKey(kindID)){
            return ((abstractKind)kindsList[kindID]).getHaste();
        }else{
            return 0f;
        }
    }

    public void OnDamageDealt(float amount){
        setTotalDamage(totalDamage + amount);
    }

    public void setTotalDamage(float amount){
        totalDamage = amount;
    }

    //method called every second
    public float calculateMDPS(){
        // Average damage per second since battle start, kept only if it beats the best so far: 600
        // damage after 30 s gives 20, which leaves a stored 25 unchanged.
        return Mathf.Max(maxDPS, totalDamage/(Time.time - gameStartTime));
    }

    public void setElementVitality(float amount){
        elementVitality = amount;
    }

    public void incrementElementVitality(float amount){
        setElementVitality(elementVitality+amount);
    }

    public float calculateElementVitalityDecayAmount(){
        // Decay starts at 0.9, and each owned runic's inherent skill, then its first equipment's
        // skill, transforms it in turn.
        float decay = 0.9f;
        foreach(runic r in ownedRunics){
            if(r.inherentSkill != null){
                decay = r.inherentSkill.calculateElementVitalityDecayAmount(decay);
            }
            if(r.equipped1 != null && r.equipped1.appliedSkill != null){
                decay = r.equipped1.appliedSkill.calculateElementVitalityDecayAmount(decay); 
            }
        }
        return decay;
    }

    public void addAllPotentialAbilities(){
        // Every ability exists from Start onward; refreshOwnedAbilities only sets their levels and
        // activation.
        abstractAbility ability = ScriptableObject.CreateInstance<tidalCall>();//init a tidalCall ability
        ownedAbilities.Add(ability);
        abstractAbility ability1 = ScriptableObject.CreateInstance<battleFrontAbility>();//init a battleFrontAbility ability
        ownedAbilities.Add(ability1);
        abstractAbility ability2 = ScriptableObject.CreateInstance<goldenFinger>();//init a goldenFinger ability
        ownedAbilities.Add(ability2);
        abstractAbility ability3 = ScriptableObject.CreateInstance<flashingOrbAbility>();//init a flashingOrbAbility ability
        ownedAbilities.Add(ability3);
        abstractAbility ability4 = ScriptableObject.CreateInstance<goldenBoard>();//init a goldenBoard ability
        ownedAbilities.Add(ability4);
    }

    public void refreshOwnedAbilities(Hashtable ht){
        // Abilities that match a gathered ID copy its skill level and get onGainedAbility on every
        // refresh; the rest drop to level 0 and get onDisactivate.
        foreach(abstractAbility baseAbility in ownedAbilities){
            if(ht.ContainsKey(baseAbility.abilityID)){
                abstractAbility activatedAbility = (abstractAbility)ht[baseAbility.abilityID];
                baseAbility.skillLevel = activatedAbility.skillLevel;
                baseAbility.onGainedAbility();
            }else{
                baseAbility.skillLevel = 0;
                baseAbility.onDisactivate();
            }
        }
        ui.updateAbilityDisplayer(ownedAbilities);
    }


    public float getRewardMultiplier(float ret){
        foreach(abstractAbility aba in ownedAbilities){
            // Only leveled abilities may change the reward multiplier, each one folding the
            // previous result.
            if(aba.skillLevel > 0){
                ret = aba.getRewardMultiplier(ret);
            }
        }
        return ret;
    }

    //XP
    public void buyXP(float amount = 4){
        // XP costs cash one for one, and nothing is added when cash is short.
        if(useCash(amount)){
            addXP(amount);
        }
    }

    public void addXP(float amount){
        setXP(playerXP + amount);
    }

    public void setXP(float amount){
        playerXP = amount;
        //handle player ugrade
        while(playerXP >= xpUntilUpgrade && playerLevel <= 15){
            playerXP -= xpUntilUpgrade;
            upgradePlayer();
        }
        ui.updataPlayerXPandLevel(this);
    }

    public void upgradePlayer(){
        setLevel(playerLevel + 1);
    }

    public void setLevel(int level){
        playerLevel = level;
        drawChance = atlas.allLevelDatas[level-1].chance;
        xpUntilUpgrade = atlas.allLevelDatas[level-1].xpToNext;
        ui.updataPlayerXPandLevel(this);
        ui.updatePopulationInfo(this);
    }

    public int getMaxPopulation(){
        // The population cap grows with level: a base of 3 at level 1 allows 4.
        return basePopulation + playerLevel;
    }

    public void shiftCurrentPopulation(int amount){
        setCurrentPopulation(currentPopulation + amount);
    }

    public void setCurrentPopulation(int amount){
        currentPopulation = amount;
        ui.updatePopulationInfo(this);
    }

    public bool hasSparePopulation(){
        return currentPopulation < getMaxPopulation();
    }

    public void shiftRefreshCost(int amount){
        setRefreshCost(amount + refreshCost);
    }

    public void setRefreshCost(int amount){
        refreshCost = amount;
        ui.updateRefreshPriceInfo(this);
    }

    public bool canRefreshShop(){
        // Each paid refresh raises the next price by 1 (1, then 2, then 3); a boss takedown resets
        // it to 0.
        if(useCash(refreshCost)){
            shiftRefreshCost(1);
            return true;
        }else{
            ui.flickerPriceText();
            return false;
        }
    }

    public void gainSpoil(int num){
        setSpoil(numSpoils + num);
    }

    public void setSpoil(int num){
        numSpoils = num;
        ui.updateSpoilsInfo(this);
    }

    public void receiveSpoilContent(spoilData spoil){
        if(spoil.spoilKind == SpoilKind.Soul){
            getSoul(spoil.quantity, false);
        }else if(spoil.spoilKind <= SpoilKind.MineIV){
            getMines((int)spoil.spoilKind - 1, spoil.quantity, false);
        }
    }
}
