/*
 * Drives the game's UI: it switches between the menu, battle and end-of-battle canvases, slides
 * the side panels with DOTween when their toggles change, and rewrites HUD texts from
 * playerManager, waveManager or plain numbers formatted by floatToStr. Start must run first,
 * because it finds child holders and toggles by name, registers the toggle listeners and hides the
 * battle, end-battle and enemy-info canvases. Opening a right-side panel or selecting a runic
 * first calls closeAllRightPanels on the shared rightPanels list. Enemy info rows are built once,
 * from the first wave passed to updateWaveInfo, and are only re-initialized with later waves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using System.Linq.Expressions;
using System;
using TMPro;
using UnityEngine.Events;
using static utils;



public class uiManager : MonoBehaviour
{
    // game Objects
    public GameObject gm;
    /// <summary>
    /// Fetched from this same GameObject in Start, and fetched again in onMenuDifficultyModified if
    /// it is still null there.
    /// </summary>
    public gameManager gamemanager;

    // menu canvas
    public GameObject menuCanvas;

    /// <summary>
    /// Start fills entries 0 to 2 from runicsAtlas.UITextAtlas, so this array needs at least three
    /// elements.
    /// </summary>
    public Text[] menuTexts;

    // battle canvas
    public GameObject battleCanvas;

    private bool inBattle = false;

    // global stateas
    public TextMeshProUGUI cashText;
    public TextMeshProUGUI waveText;
    public TextMeshProUGUI waveAttack,waveHealth;
    public TextMeshProUGUI soulText;
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI MDPSText;
    public TextMeshProUGUI spoilCount;
    /// <summary>
    /// One text per mine slot, indexed in step with the mine value arrays passed to
    /// updateMinesInfo.
    /// </summary>
    public TextMeshProUGUI[] mineTexts;

    public Image waveProgressBar;

    // side panel

    public GameObject techTree;

    public GameObject techTreeUI;

    public GameObject ingameworkshop;
    
    /// <summary>
    /// Set by inGameWSActivate to the value it is about to give wsSwitch.isOn.
    /// </summary>
    public bool IGWSActivated = false;
    /// <summary>
    /// unSelectRunic compares against this, so only the runic currently on display can clear it.
    /// </summary>
    public runic selectedRunic;

    public GameObject runicDisplayer;

    private runicDisplayManager runicdisplaymanager;
    
    public GameObject backpack;

    public bool bpActivated = false;

    public GameObject theShop;

    public bool theShopActivated = false;

    // endbattle canvas

    public GameObject endBattle;

    public TextMeshProUGUI endBattleWaveCount;
    public TextMeshProUGUI endBattleScoreIndicate;
    public TextMeshProUGUI endgameSpoilCount;

    public Button endGameContinue;
    
    // inbattle 

    public GameObject kindDisplayer;
    public GameObject abilityDisplayer;
    public GameObject kindholder;
    public GameObject abilityholder;

    public Toggle kindSwitch;
    public Toggle abilitySwitch;
    public Toggle bpSwitch;
    public Toggle wsSwitch;
    public ToggleGroup leftGroup, rightGroup;

    

    public GameObject iconHolder;

    //list for close all method

    private List<GameObject> rightPanels = new List<GameObject>();
    /// <summary>
    /// Icons created by updateKindsDisplayer and updateAbilityDisplayer; each refresh destroys them
    /// and replaces the list.
    /// </summary>
    private List<GameObject> kindsIcons = new List<GameObject>();
    private List<GameObject> abilityIcons = new List<GameObject>();

    // playerStats

    public Text playerXP, playerLevel;
    public healthBarManager playerXPBar;

    public Text[] drawChanceIndicators;
    public Text populationIndicator;

    /// <summary>
    /// If unassigned, onFLongHold finds it under "upgradeGrid(Clone)/Canvas/Image" on first use and
    /// keeps it.
    /// </summary>
    public GameObject longHoldRing;
    /// <summary>
    /// If unassigned, updateRefreshPriceInfo takes it from the second special grid on first use;
    /// flickerPriceText depends on that having happened.
    /// </summary>
    public TextMeshProUGUI refreshPriceText;

    // enemy info panel

    public bool enemyInfoPanelActivated = false;
    /// <summary>
    /// Set once updateWaveInfo has instantiated the enemy rows; after that, rows are only
    /// re-initialized.
    /// </summary>
    public bool enemyInfoPanelInitialized = false;
    public GameObject enemyInfoPanel;

    public GameObject enemyInfo;
    public List<enemyInfo> enemyInfoItems = new List<enemyInfo>();

    //menu 
    public Text difficultyIndicator, spoilLevelIndicator , rewardMultIndicator;


    // Start is called before the first frame update
    void Start()
    {
        gamemanager = gameObject.GetComponent<gameManager>();

        // menu

        menuTexts[0].text = runicsAtlas.UITextAtlas[0];
        menuTexts[1].text = runicsAtlas.UITextAtlas[1];
        menuTexts[2].text = runicsAtlas.UITextAtlas[2];



        //left panel
        kindSwitch = kindDisplayer.transform.Find("Toggle").GetComponent<Toggle>();
        addToggleListeners();

        kindholder = kindDisplayer.transform.Find("holder").gameObject;
        abilityholder = abilityDisplayer.transform.Find("holder").gameObject;


        //right panel

        runicdisplaymanager = runicDisplayer.GetComponent<runicDisplayManager>();

        // In this class only the runic displayer is registered here, so closeAllRightPanels hides
        // just that panel.
        rightPanels.Add(runicDisplayer);


        // Only the menu is left visible at launch; onGameStart turns the battle canvas on later.
        endBattle.SetActive(false);
        battleCanvas.SetActive(false);
        enemyInfoPanel.SetActive(false);


    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Shows held time as a fraction of the full hold on a radial fill. For example, 0.5 of 2
    /// seconds gives fillAmount 0.25. The ring is hidden at zero and once the hold runs past the
    /// total.
    /// </summary>
    public void onFLongHold(float longHoldTime , float totalTime)
    {
        if(longHoldRing == null)
        {
            GameObject upgradeGrid = GameObject.Find("upgradeGrid(Clone)");
            print(upgradeGrid);
            GameObject canvas = upgradeGrid.transform.Find("Canvas").gameObject;
            longHoldRing = canvas.transform.Find("Image").gameObject;
        }

        // Zero means no hold is in progress, and a value above the total means the hold has
        // completed; either way the ring is hidden instead of being filled.
        if (longHoldTime> totalTime || longHoldTime == 0)
        {
            

            longHoldRing.gameObject.SetActive(false);
        }
        else
        {
            longHoldRing.gameObject.SetActive(true);  
            longHoldRing.GetComponent<Image>().fillAmount = longHoldTime / totalTime;
            
        }
    }

    /// <summary>
    /// Makes each pair of panels mutually exclusive: kind/ability on the left, backpack/workshop on
    /// the right. Turning one on slides its panel by its own width, shifts the partner toggle by
    /// the same amount and switches the partner off. The partner's listener fires only if it
    /// actually changes state. Left panels open by moving right and right panels by moving left.
    /// SetUpdate(true) makes the 0.1-second tweens ignore Time.timeScale, so they also play while
    /// the game is paused.
    /// </summary>
    public void addToggleListeners()
    {

        RectTransform tf = kindDisplayer.transform.GetComponent<RectTransform>();

        kindSwitch.onValueChanged.AddListener(delegate (bool arg)
        {
            if (arg)
            {
                
                // The target is the current local position plus the width, so each open must be
                // matched by a close to return the panel to where it started.
                tf.transform.DOLocalMoveX(tf.transform.localPosition.x + tf.rect.width, 0.1f).SetUpdate(true);
                abilitySwitch.transform.DOLocalMoveX(abilitySwitch.transform.localPosition.x + tf.rect.width, 0.1f).SetUpdate(true);
                abilitySwitch.isOn = false;
            }
            else
            {
                
                tf.transform.DOLocalMoveX(tf.transform.localPosition.x - tf.rect.width, 0.1f).SetUpdate(true);
                abilitySwitch.transform.DOLocalMoveX(abilitySwitch.transform.localPosition.x - tf.rect.width, 0.1f).SetUpdate(true);
            }


        });

        RectTransform tf2 = abilityDisplayer.transform.GetComponent<RectTransform>();

        abilitySwitch.onValueChanged.AddListener(delegate (bool arg)
        {
            if (arg)
            {
                abilityDisplayer.transform.DOLocalMoveX(tf2.transform.localPosition.x + tf2.rect.width, 0.1f).SetUpdate(true);
                kindSwitch.transform.DOLocalMoveX(kindSwitch.transform.localPosition.x + tf2.rect.width, 0.1f).SetUpdate(true);
                kindSwitch.isOn = false;
            }
            else
            {
                tf2.transform.DOLocalMoveX(tf2.transform.localPosition.x - tf2.rect.width, 0.1f).SetUpdate(true);
                kindSwitch.transform.DOLocalMoveX(kindSwitch.transform.localPosition.x - tf2.rect.width, 0.1f).SetUpdate(true);
            }

        });

        // The backpack's sliding rect is its child named "GameObject", not the backpack object
        // itself.
        RectTransform bptf = backpack.transform.Find("GameObject").GetComponent<RectTransform>();

        bpSwitch.onValueChanged.AddListener(delegate (bool arg)
        {
            if (arg)
            {
                bptf.transform.DOLocalMoveX(bptf.transform.localPosition.x - bptf.rect.width, 0.1f).SetUpdate(true);
                wsSwitch.transform.DOLocalMoveX(wsSwitch.transform.localPosition.x - bptf.rect.width, 0.1f).SetUpdate(true);
                // Opening the backpack hides the runic display so the right side shows one panel
                // at a time.
                closeAllRightPanels();
                wsSwitch.isOn = false;
            }
            else
            {
                bptf.transform.DOLocalMoveX(bptf.transform.localPosition.x + bptf.rect.width, 0.1f).SetUpdate(true);
                wsSwitch.transform.DOLocalMoveX(wsSwitch.transform.localPosition.x + bptf.rect.width, 0.1f).SetUpdate(true);
            }

        });

        RectTransform wstf = ingameworkshop.GetComponent<RectTransform>();
        
        wsSwitch.onValueChanged.AddListener(delegate (bool arg)
        {
            if (arg)
            {
                ingameworkshop.transform.DOLocalMoveX(wstf.transform.localPosition.x - wstf.rect.width, 0.1f).SetUpdate(true);
                bpSwitch.transform.DOLocalMoveX(bpSwitch.transform.localPosition.x - wstf.rect.width, 0.1f).SetUpdate(true);
                closeAllRightPanels();
                bpSwitch.isOn = false;
            }
            else
            {
                ingameworkshop.transform.DOLocalMoveX(wstf.transform.localPosition.x + wstf.rect.width, 0.1f).SetUpdate(true);
                bpSwitch.transform.DOLocalMoveX(bpSwitch.transform.localPosition.x + wstf.rect.width, 0.1f).SetUpdate(true);
            }

        });
    }

    public void enableTechTree()
    {
        techTree.SetActive(true);
        techTreeUI.SetActive(true);
        menuCanvas.SetActive(false);
    }

    public void disableTechTree()
    {
        techTree.SetActive(false);
        techTreeUI.SetActive(false);
        menuCanvas.SetActive(true);
    }

    /// <summary>
    /// Sorts the caller's list in place using abstractKind's default comparison, then rebuilds the
    /// icons from scratch. Only kinds with a nonzero count get an icon, and at most ten are shown.
    /// </summary>
    public void updateKindsDisplayer(List<abstractKind> kinds)
    {
        kinds.Sort();

        foreach (GameObject icons in kindsIcons)
        {
            Destroy(icons.gameObject);
        }

        kindsIcons = new List<GameObject>();
        int count = 0;
        foreach (abstractKind kind in kinds)
        {
            if(kind.getCount() != 0)
            {
                // Each icon sits 40 units below the previous one, offset from the holder's world
                // position: 16, then -24, then -64, and so on.
                GameObject Icon = GameObject.Instantiate(iconHolder,
                                            kindholder.transform.position + new Vector3(0, 16 - count * 40, 0),
                                            Quaternion.identity,
                                            kindholder.transform);

                Icon.transform.localScale = new Vector3(Icon.transform.localScale.x * 3,
                                                        Icon.transform.localScale.y * 2,
                                                        Icon.transform.localScale.z);

                kindsIcons.Add(Icon);

                Icon.GetComponent<iconHolder>().generateIcon(kind);

                count += 1;
                // Caps the column at ten icons; any further kinds with a nonzero count are not
                // shown.
                if(count >= 10)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Same rebuild as the kinds column, but the list keeps the caller's order, the filter is a
    /// nonzero skillLevel, and there is no cap on the count.
    /// </summary>
    public void updateAbilityDisplayer(List<abstractAbility> abilities)
    {

        foreach(GameObject icon in abilityIcons)
        {
            Destroy(icon.gameObject);
        }

        abilityIcons = new List<GameObject>();

        int count = 0;
        foreach (abstractAbility ability in abilities)
        {
            if(ability.skillLevel != 0)
            {
                GameObject Icon = GameObject.Instantiate(iconHolder,
                                        abilityholder.transform.position + new Vector3(0, 16 - count * 40, 0),
                                        Quaternion.identity,
                                        abilityholder.transform);

                Icon.transform.localScale = new Vector3(Icon.transform.localScale.x * 3,
                                                        Icon.transform.localScale.y * 2,
                                                        Icon.transform.localScale.z);

                abilityIcons.Add(Icon);

                Icon.GetComponent<iconHolder>().generateIcon(ability);

                count++;
            }
      
        }
    }

    /// <summary>
    /// Hides the other right panels before showing the runic displayer filled with this runic.
    /// </summary>
    public void selectRunic(runic runic)
    {
        selectedRunic = runic;

        closeAllRightPanels();

        runicDisplayer.SetActive(true);
        runicdisplaymanager.updateDisplay(runic);



    }

    /// <summary>
    /// Does nothing unless the given runic is the one currently selected, so releasing a stale
    /// runic cannot close the display of a newer one.
    /// </summary>
    public void unSelectRunic(runic runic)
    {
        if(selectedRunic != null && selectedRunic.Equals(runic))
        {
            selectedRunic = null;

            closeAllRightPanels();

            runicDisplayer.SetActive(false);

            runicdisplaymanager.loseSelected();
        }
     
    }

    public void onGameStart(playerManager playermanager)
    {
        menuCanvas.SetActive(false);
        battleCanvas.SetActive(true);

        enemyInfoPanel.SetActive(false);

        inBattle = true;



        updateAllInfo(playermanager);

    }

    /// <summary>
    /// Refreshes the totals, then shows the end screen with the static wave number, the score and
    /// the spoil count. The continue button is enabled only when no spoils remain.
    /// </summary>
    public void onGameEnd(playerManager playermanager)
    {
        inBattle = false;
        updateAllInfo(playermanager);
        endBattle.SetActive(true);
        endBattleWaveCount.text = waveManager.waveNumber.ToString();
        endBattleScoreIndicate.text = playermanager.score.ToString();
        endgameSpoilCount.text = playermanager.numSpoils.ToString();
        runicDisplayer.SetActive(false);
        theShop.SetActive(false);
        battleCanvas.SetActive(false);


        endGameContinue.interactable = playermanager.numSpoils == 0;


    }

    /// <summary>
    /// Re-evaluates the spoil count and the continue button each time it is called while the end
    /// screen is up.
    /// </summary>
    public void keepUpdateSpoils(playerManager playermanager)
    {
        endgameSpoilCount.text = playermanager.numSpoils.ToString();
        endGameContinue.interactable = playermanager.numSpoils == 0;
    }

    public void backToMenu(playerManager playermanager)
    {
        endBattle.SetActive(false);
        menuCanvas.SetActive(true);
        updateAllInfo(playermanager);
    }

    /// <summary>
    /// Covers cash, mines and soul only; wave, score and spoils have their own update methods.
    /// </summary>
    public void updateAllInfo(playerManager playermanager)
    {
        updateCashInfo(playermanager);
        updateMinesInfo(playermanager);
        updateSoulInfo(playermanager);
    }


    /// <summary>
    /// On the first call this instantiates one info row per enemy in w.enemy plus a final row for
    /// the boss, and marks the panel initialized. Later calls only re-initialize those same rows
    /// with the new wave, so the set of rows comes from the first wave seen.
    /// </summary>
    public void updateWaveInfo(waveManager w)
    {
        waveText.text = waveManager.waveNumber.ToString();
        waveAttack.text = floatToStr(w.waveAttack, true, true);
        waveHealth.text = floatToStr(w.waveHealth, true, true);


        if (!enemyInfoPanelInitialized)
        {
            Transform enemyholder = enemyInfoPanel.transform.Find("holder").transform;
            foreach (GameObject enemyGameObject in w.enemy)
            {
                Enemy e = enemyGameObject.GetComponent<Enemy>();
                GameObject enemyItem = Instantiate(enemyInfo, enemyholder.transform);
                enemyItem.GetComponent<enemyInfo>().initialize(e,w);

                enemyInfoItems.Add(enemyItem.GetComponent<enemyInfo>());
                enemyInfoPanelInitialized = true;

            }

            Enemy boss = w.bossEnemy.GetComponent<Enemy>();
            GameObject b = GameObject.Instantiate(enemyInfo, enemyholder.transform);
            b.GetComponent<enemyInfo>().initialize(boss, w);
            enemyInfoItems.Add(b.GetComponent<enemyInfo>());
            enemyInfoPanelInitialized = true;

        }
        else
        {
            foreach (enemyInfo i in enemyInfoItems)
            {
                i.initialize(w);
            }
        }
    }

    public void updateCashInfo(float cashNum)
    {
        cashText.text = floatToStr(cashNum,true,true);
    }

    public void updateCashInfo(playerManager playermanager)
    {
        cashText.text = floatToStr(playermanager.cash,true,true);
    }

    public void updateMinesInfo(float[] minesNum)
    {
         // Writes only as many entries as both arrays share; for example, 4 values and 3 texts
         // update 3 texts.
         for(int i = 0; i < Mathf.Min(minesNum.Length,mineTexts.Length); i++)
        {
            mineTexts[i].text = floatToStr(minesNum[i],true,true);
        }
    }

    public void updateMinesInfo(playerManager playermanager)
    {
        for(int i = 0; i < playermanager.mines.Length; i++)
        {
            mineTexts[i].text = floatToStr(playermanager.mines[i], true,true);
        }
    }

    public void updateScoreInfo(float scoreNum)
    {
        scoreText.text = floatToStr(scoreNum, true, true);
    }

    public void updateMDPSInfo(float MDPS)
    {
        MDPSText.text = floatToStr(MDPS, true, true);
    }

    public void updateSoulInfo(float soulNum)
    {
        soulText.text = floatToStr(soulNum, true, true);
    }

    public void updateSoulInfo(playerManager playermanager)
    {
        soulText.text = floatToStr(playermanager.soul, true, true);
    }

    public void closeAllRightPanels()
    {
        foreach(GameObject go in rightPanels)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Flips the workshop toggle from code. Setting isOn fires the wsSwitch listener, which slides
    /// the panel and turns off the backpack toggle.
    /// </summary>
    public void inGameWSActivate()
    {
        IGWSActivated = !wsSwitch.isOn;

        if (IGWSActivated)
        {
            closeAllRightPanels();
        }


        wsSwitch.isOn = IGWSActivated;
    }

    /// <summary>
    /// Same flow as inGameWSActivate, applied to the backpack toggle.
    /// </summary>
    public void backpackActivate()
    {
        bpActivated = !bpSwitch.isOn;
        if (bpActivated)
        {
            closeAllRightPanels();
        }
        bpSwitch.isOn = bpActivated;
    }

    /// <summary>
    /// Tracks the shop's state in its own flag instead of reading activeSelf, so onGameEnd's
    /// SetActive(false) leaves the flag unchanged.
    /// </summary>
    public void theShopActivate()
    {
        theShopActivated = !theShopActivated;

        theShop.SetActive(theShopActivated);
    }

    public void enemyPanelActivate()
    {
        enemyInfoPanel.SetActive(!enemyInfoPanel.activeSelf);
    }

    /// <summary>
    /// Yellow marks a buffer period. Percentages above 1 are drawn as a full bar.
    /// </summary>
    public void setProgressBar(float percentage , bool isbuffer)
    {
        if (isbuffer)
        {
            waveProgressBar.color = Color.yellow;
        }
        else
        {
            waveProgressBar.color = new Color(0, 240, 255);
        }

        if(percentage <= 1)
        {
            waveProgressBar.fillAmount = percentage;
        }
        else
        {
            waveProgressBar.fillAmount = 1;
        }
    }

    /// <summary>
    /// The bar gets the XP fraction; for example, 30 of 120 gives 0.25. The draw chance texts are
    /// filled for the shorter of the two arrays.
    /// </summary>
    public void updataPlayerXPandLevel(playerManager playermanager)
    {
        playerXPBar.setHealthBar(playermanager.playerXP / playermanager.xpUntilUpgrade);
        playerXP.text = floatToStr(playermanager.playerXP, true, true) + " / " + floatToStr(playermanager.xpUntilUpgrade, true, true);
        playerLevel.text = "L " + playermanager.playerLevel;

        for(int i = 0; i < Mathf.Min(drawChanceIndicators.Length, playermanager.drawChance.Length); i++)
        {
            drawChanceIndicators[i].text = playermanager.drawChance[i].ToString();
        }
    }

    public void updatePopulationInfo(playerManager playermanager)
    {
        populationIndicator.text = playermanager.currentPopulation.ToString() + " / " + playermanager.getMaxPopulation();
    }

    public void updateRefreshPriceInfo(playerManager playermanager)
    {
        if(refreshPriceText == null)
        {
            // Takes the first TextMeshProUGUI under the second special grid and keeps it for later
            // calls.
            refreshPriceText = playermanager.gm.specialGrids[1].GetComponentInChildren<TextMeshProUGUI>();
        }

        refreshPriceText.text = "$ " + playermanager.refreshCost;
    }

    /// <summary>
    /// Flashes the refresh price red five times.
    /// </summary>
    public void flickerPriceText()
    {
       
        flickerText(refreshPriceText, Color.red);
       
    }

    public void flickerText(TextMeshProUGUI toFlicker, Color color)
    {
        StartCoroutine(flickerRoutine(toFlicker, color, 5));
    }

    /// <summary>
    /// Stores the starting color, then alternates the flash color and the stored color every 0.1
    /// seconds. Five times take about one second, and the text ends on its stored color.
    /// WaitForSeconds runs on scaled time, so the routine stalls while timeScale is 0.
    /// </summary>
    public IEnumerator flickerRoutine(TextMeshProUGUI toFlicker , Color color , int times)
    {
        

        Color sto = toFlicker.color;

        for (int i = 0; i < times; i++)
        {
            toFlicker.color = color;
            yield return new WaitForSeconds(0.1f);
            toFlicker.color = sto;
            yield return new WaitForSeconds(0.1f);
        }
      


    }

    /// <summary>
    /// The label text comes from UITextAtlas at offset 3; for example, amount 2 reads entry 5.
    /// gamemanager is fetched here if Start has not run yet.
    /// </summary>
    public void onMenuDifficultyModified(int amount)
    {
        if(gamemanager == null)
        {
            gamemanager = gameObject.GetComponent<gameManager>();
        }
        difficultyIndicator.text = amount.ToString() + ": " + runicsAtlas.UITextAtlas[3 + amount];

        spoilLevelIndicator.text = "LV: " + gamemanager.calcSpoilByDifficulty().ToString();
        rewardMultIndicator.text = "x " + floatToStr(gamemanager.calcRewardByDifficulty(false), true, false);
        
    }

    public void updateSpoilsInfo(playerManager player)
    {
        spoilCount.text = player.numSpoils.ToString();
    }



}
