/*
 * Builds the scene in code and steps time through the Engine. build clears the static battle flag
 * and the Engine, then creates every object inside the callback given to Engine.load. After that
 * it links the workshop items to a tech tree node and runs 0.1 seconds. wait splits a span of time
 * into fixed frames. find resolves names of the form "name#k" among active objects, and click
 * clicks the found object and runs one frame.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scene that Unity would load, built in code: the objects that the scripts find by name or
/// are handed, the prefabs, and the buttons and toggles wired to the scripts' own handlers. The
/// start and the tests build it here. No game rule lives in it.
/// </summary>
public static class scene
{
    /// <summary>
    /// The length of one Engine step, in seconds. Every wait advances in whole steps of this size.
    /// </summary>
    public const float frame = 0.05f;

    static GameObject make(string name, Transform parent) => new GameObject(name, parent);
    static Text text(string name, Transform parent) => make(name, parent).AddComponent<Text>();
    static TextMeshProUGUI tmp(string name, Transform parent) => make(name, parent).AddComponent<TextMeshProUGUI>();
    static Toggle toggle(string name, Transform parent) => make(name, parent).AddComponent<Toggle>();

    static Button button(string name, Transform parent, UnityAction onClick)
    {
        Button b = make(name, parent).AddComponent<Button>();
        b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>
    /// A template object named name that carries a T component, for scripts to clone.
    /// </summary>
    static GameObject prefab<T>(string name) where T : Component, new()
    {
        GameObject g = GameObject.Prefab(name);
        g.AddComponent<T>();
        return g;
    }

    /// <summary>
    /// An enemy template. Its strength scales the wave's attack and health, so the Warlord at 5
    /// hits five times as hard as a Grunt.
    /// </summary>
    static GameObject enemy(string name, float strength, bool boss)
    {
        GameObject g = prefab<Enemy>(name);
        Enemy e = g.GetComponent<Enemy>();
        e.enemyName = name;
        e.strength = strength;
        e.isBoss = boss;
        return g;
    }

    public static void build()
    {
        // inBattle is static, so it outlives earlier builds. Clearing it keeps Enemy and
        // gameManager from acting as if a battle were running.
        gameManager.inBattle = false;
        Engine.reset();
        // These are set inside the load callback and read after it returns, so they are declared
        // outside it.
        inGameWorkShop ws = null;
        playerManager pm = null;
        Engine.load(() =>
        {
            runicsAtlas atlas = make("atlasManager", null).AddComponent<runicsAtlas>();
            GameObject gmObject = make("gamemanager", null);
            uiManager ui = gmObject.AddComponent<uiManager>();
            gameManager gm = gmObject.AddComponent<gameManager>();
            waveManager wm = gmObject.AddComponent<waveManager>();
            // Enemy, KnapsackPanel and Program find these objects by the names "implicitPlayer"
            // and "gamemanager", so the names must not change.
            pm = make("implicitPlayer", null).AddComponent<playerManager>();
            pm.gamemanager = gmObject;
            pm.theAtlas = atlas;
            ui.gm = gmObject;

            // prefabs
            pm.startRunics = new[] { prefab<runic>("runic").GetComponent<runic>() };
            gm.gridPrefab = prefab<baseGrid>("grid");
            gm.upgradeGrid = GameObject.Prefab("upgradeGrid");
            // Gives the upgradeGrid template a Canvas child holding an Image, which every clone
            // made from it in gameManager.Start carries along.
            new GameObject("Image", new GameObject("Canvas", gm.upgradeGrid.transform).transform).AddComponent<Image>();
            ui.iconHolder = prefab<iconHolder>("icon");
            ui.iconHolder.AddComponent<Text>();
            ui.enemyInfo = prefab<enemyInfo>("enemy info");
            ui.enemyInfo.AddComponent<Text>();
            wm.enemy = new List<GameObject> { enemy("Grunt", 1, false), enemy("Brute", 2, false) };
            wm.bossEnemy = enemy("Warlord", 5, true);

            // what every canvas shows
            Transform hud = make("hud", null).transform;
            ui.cashText = tmp("cash", hud);
            ui.soulText = tmp("souls", hud);
            // Five ore texts, named "ore 0" to "ore 4".
            ui.mineTexts = Enumerable.Range(0, 5).Select(i => tmp("ore " + i, hud)).ToArray();

            ui.menuCanvas = make("menu", null);
            Transform menu = ui.menuCanvas.transform;
            ui.menuTexts = Enumerable.Range(0, 3).Select(i => text("menu text " + i, menu)).ToArray();
            ui.difficultyIndicator = text("difficulty", menu);
            ui.spoilLevelIndicator = text("spoil level", menu);
            ui.rewardMultIndicator = text("reward", menu);
            button("start battle", menu, gm.startBattle);
            button("open tech tree", menu, ui.enableTechTree);
            for (int d = 1; d <= 3; d++)
            {
                // C# shares a for variable across iterations. Without this copy, all three buttons
                // would call setDifficulty(4), the value d holds once the loop ends.
                int level = d;
                button("difficulty " + d, menu, () => gm.setDifficulty(level));
            }

            ui.techTree = make("techTree", null);
            pm.ownedTechTree = ui.techTree.AddComponent<techtreeManager>();
            pm.ownedTechTree.nodeButton = prefab<Button>("node");
            pm.ownedTechTree.nodeButton.AddComponent<Text>();
            ui.techTreeUI = make("techTreeUI", null);
            // It starts hidden, so find and show skip it and its close button.
            ui.techTreeUI.activeSelf = false;
            button("close tech tree", ui.techTreeUI.transform, ui.disableTechTree);

            ui.battleCanvas = make("battle", null);
            Transform battle = ui.battleCanvas.transform;
            ui.waveText = tmp("wave", battle);
            ui.waveAttack = tmp("wave attack", battle);
            ui.waveHealth = tmp("wave health", battle);
            ui.scoreText = tmp("score", battle);
            ui.MDPSText = tmp("MDPS", battle);
            ui.spoilCount = tmp("spoils", battle);
            ui.waveProgressBar = make("wave bar", battle).AddComponent<Image>();
            pm.playerXPBar = make("xp bar", battle);
            pm.playerXPBar.AddComponent<Image>();
            ui.playerXPBar = pm.playerXPBar.AddComponent<healthBarManager>();
            ui.playerXP = text("xp", battle);
            ui.playerLevel = text("level", battle);
            // Range(1, 5) yields 1 to 5, one text per draw tier, in the same order as levelData's
            // chance array.
            ui.drawChanceIndicators = Enumerable.Range(1, 5).Select(i => text("chance tier " + i, battle)).ToArray();
            ui.populationIndicator = text("population", battle);
            button("buy xp", battle, () => pm.buyXP());
            ui.kindDisplayer = make("kinds", battle);
            toggle("Toggle", ui.kindDisplayer.transform);
            make("holder", ui.kindDisplayer.transform);
            ui.abilityDisplayer = make("abilities", battle);
            make("holder", ui.abilityDisplayer.transform);
            ui.abilitySwitch = toggle("abilities toggle", battle);
            ui.backpack = make("backpack", battle);
            // KnapsackPanel.addItem puts new items under the child named "GameObject", so this
            // child must exist and keep that name.
            make("GameObject", ui.backpack.transform);
            pm.knapsackpanel = ui.backpack.AddComponent<KnapsackPanel>();
            pm.knapsackpanel.itemPrefab = prefab<Button>("item");
            pm.knapsackpanel.itemPrefab.AddComponent<Text>();
            ui.bpSwitch = toggle("backpack toggle", battle);
            ui.wsSwitch = toggle("workshop toggle", battle);
            button("backpack button", battle, ui.backpackActivate);
            button("workshop button", battle, ui.inGameWSActivate);
            ui.ingameworkshop = make("workshop", battle);
            ws = pm.ingameworkshop = ui.ingameworkshop.AddComponent<inGameWorkShop>();
            // inGameWorkShop reads the items by index 0 to 3 as attack, armor, health and attack
            // speed, so this order must stay.
            ws.upgradeItems = new[] { "attack", "armor", "health", "attack speed" }.Select(name =>
            {
                upgradeItem u = make(name + " upgrade", ui.ingameworkshop.transform).AddComponent<upgradeItem>();
                // Cost and stat per level, starting at zero. inGameWorkShop treats the stat as a
                // percent, so a getStat of 20 becomes a multiplier of 1 + 20/100 = 1.2.
                u.cashrequired = new float[] { 0, 3, 6, 9 };
                u.stat = new float[] { 0, 10, 20, 30 };
                u.priceText = tmp(name + " price", u.transform);
                u.statsText = tmp(name + " stat", u.transform);
                u.gameObject.AddComponent<Button>().onClick.AddListener(u.upgrade);
                return u;
            }).ToArray();
            ui.runicDisplayer = make("runic display", battle);
            ui.runicDisplayer.AddComponent<runicDisplayManager>();
            ui.runicDisplayer.AddComponent<Text>();
            ui.runicDisplayer.activeSelf = false;
            ui.theShop = make("shop", battle);
            ui.theShop.AddComponent<shop>();
            // The shop and runic display start hidden. find and show see only active objects.
            ui.theShop.activeSelf = false;
            button("shop button", battle, ui.theShopActivate);
            button("enemy button", battle, ui.enemyPanelActivate);
            ui.enemyInfoPanel = make("enemies", battle);
            make("holder", ui.enemyInfoPanel.transform);

            ui.endBattle = make("end screen", null);
            Transform end = ui.endBattle.transform;
            ui.endBattleWaveCount = tmp("end wave", end);
            ui.endBattleScoreIndicate = tmp("end score", end);
            ui.endgameSpoilCount = tmp("end spoils", end);
            button("open spoil", end, gm.openSpoil);
            ui.endGameContinue = button("continue", end, gm.continueToMenu);

            // the grids stand beside the game manager; [0] is made at start
            gm.specialGrids = new GameObject[2];
            // The refresh grid is a button whose click looks up the shop component and calls
            // onRefreshClicked.
            gm.specialGrids[1] = button("refreshGrid", gmObject.transform, () => ui.theShop.GetComponent<shop>().onRefreshClicked()).gameObject;
            // The price text is a child of the refresh grid.
            tmp("refresh price", gm.specialGrids[1].transform);
        });
        foreach (upgradeItem u in ws.upgradeItems)
            u.correspondingNode = pm.ownedTechTree.nodes.Find(n => n.effect == "workshop");
        // 0.1 seconds runs two frames.
        wait(0.1f);
    }

    public static void wait(float seconds)
    {
        // Time rounds up to whole frames: wait(0.07) steps at t = 0 and t = 0.05, so two frames.
        // The tolerance stops float rounding in t from adding an extra step at an exact multiple.
        // Zero or negative seconds run no step.
        for (float t = 0; t < seconds - 0.0001f; t += frame) Engine.step(frame);
    }

    /// <summary>The k-th active object of that name, counted from 1: "Hunter#2".</summary>
    public static GameObject find(string name)
    {
        string[] p = name.Split('#');
        // "Hunter#2" splits into "Hunter" and "2" and takes index 1. A k past the number of
        // matches, or 0, leaves g null, and the next line throws.
        GameObject g = Engine.objects.Where(o => o.name == p[0] && o.activeInHierarchy).ElementAtOrDefault(p.Length > 1 ? int.Parse(p[1]) - 1 : 0);
        return g ?? throw new System.Exception("no active object named " + name);
    }

    public static void click(string name)
    {
        // Clicks the found object, then advances one frame before returning.
        Engine.click(find(name));
        wait(frame);
    }
}
