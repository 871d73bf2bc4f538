using UnityEngine;

/// <summary>
/// Sits beside uiManager: the difficulty, the grids, and a battle from its start to its end
/// screen.
/// </summary>
public class gameManager : MonoBehaviour
{
    public static bool inBattle = false;
    public int difficulty = 1;
    // Built at start from gridPrefab: Unity serializes no 2-D arrays.
    public baseGrid[,] friendlyGrids;
    public baseGrid[,] specGrids;
    /// <summary>
    /// [0] the upgradeGrid clone made at start, [1] the refresh grid with the refresh price text.
    /// </summary>
    public GameObject[] specialGrids;
    public GameObject gridPrefab;
    public GameObject upgradeGrid;
    public int boardRows = 4, boardColumns = 5, benchSize = 8;

    private float secondTimer = 0;
    private playerManager pm;
    private uiManager ui;
    private waveManager wm;

    void Start()
    {
        pm = GameObject.Find("implicitPlayer").GetComponent<playerManager>();
        ui = GetComponent<uiManager>();
        wm = GetComponent<waveManager>();
        friendlyGrids = buildGrids(boardRows, boardColumns, "board", true);
        specGrids = buildGrids(1, benchSize, "bench", false);
        specialGrids[0] = Instantiate(upgradeGrid, transform);
    }

    private baseGrid[,] buildGrids(int rows, int columns, string label, bool friendly){
        baseGrid[,] grids = new baseGrid[rows, columns];
        for(int x = 0; x < rows; x++){
            for(int y = 0; y < columns; y++){
                GameObject g = Instantiate(gridPrefab, new Vector3(y * 10, x * 10 + (friendly ? 20 : 0), 0), Quaternion.identity, transform);
                g.name = label + (x * columns + y);
                grids[x, y] = g.GetComponent<baseGrid>();
                grids[x, y].isFriendly = friendly;
            }
        }
        return grids;
    }

    // Every second of battle: the player's end of second, then each runic's powers.
    void Update()
    {
        if(!inBattle){
            return;
        }
        secondTimer += Time.deltaTime;
        if(secondTimer < 1){
            return;
        }
        secondTimer -= 1;
        pm.endOfSecond();
        foreach(runic r in pm.ownedRunics){
            r.endOfSecond();
        }
    }

    public void setDifficulty(int d){
        difficulty = d;
        GetComponent<uiManager>().onMenuDifficultyModified(d);
    }

    public int calcSpoilByDifficulty(){
        return pm.spoilLevel + difficulty - 1;
    }

    public float calcRewardByDifficulty(bool withAbilities){
        if(withAbilities){
            return pm.getRewardMultiplier(difficulty);
        }
        return difficulty;
    }

    public void startBattle(){
        if(inBattle){
            return;
        }
        // The last battle's runics leave the grids.
        foreach(runic r in pm.ownedRunics){
            if(r.placedgrid != null){
                r.placedgrid.loseObject(r);
            }
            Destroy(r.gameObject);
        }
        pm.ownedRunics.Clear();
        inBattle = true;
        pm.onGameStart();
        ui.onGameStart(pm);
        ui.theShop.GetComponent<shop>().refreshOffers();
        wm.startWaves();
    }

    public void endBattle(){
        wm.stopWaves();
        // The end screen shows the score before the player manager zeroes it.
        ui.onGameEnd(pm);
        pm.onGameEnd();
        inBattle = false;
    }

    public void openSpoil(){
        if(pm.numSpoils <= 0){
            return;
        }
        spoilData spoil = new spoilData{
            spoilKind = (SpoilKind)UnityEngine.Random.Range(0, 5),
            quantity = calcSpoilByDifficulty() * calcRewardByDifficulty(true),
        };
        pm.receiveSpoilContent(spoil);
        pm.gainSpoil(-1);
        ui.keepUpdateSpoils(pm);
    }

    public void continueToMenu(){
        pm.savePlayerData();
        ui.backToMenu(pm);
    }
}
