/*
 * Plays each job through the built scene by clicking named objects and grids, waiting on the scene
 * clock, and checking the shown texts and the manager state. Every test starts from the same save:
 * 7 souls, one ore of the first kind, and tech tree node 3 at level 1. The expected cash, stats
 * and sums below rest on that save. Tests that check persistence call restart, which rebuilds the
 * scene from the folder the game wrote to. Static values such as waveManager.waveNumber are set
 * directly where a score depends on the wave.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of shared/JOBS.md, played through the scene as the start builds it.</summary>
public class jobs : game
{
    public jobs() : base("{\"souls\":7,\"mines\":[1,0,0,0,0],\"techtree\":[0,0,0,1,0,0,0,0,0],\"miningAbility\":0}") { }

    [Fact]
    public void start_reads_the_save_and_shows_the_menu()
    {
        Assert.Equal(new[] { "Start Battle", "Tech Tree", "Difficulty" }, ui.menuTexts.Select(t => t.text));
        // Difficulty 1 shows as Normal, with spoil level 1 and a reward multiplier of 1.
        Assert.Equal(new[] { "1: Normal", "LV: 1", "x 1" }, new[] { text("difficulty"), text("spoil level"), text("reward") });
        Assert.Equal(new[] { "20", "7", "1" }, new[] { text("cash"), text("souls"), text("ore 0") });
        // The assertion expects 1 even though the save holds miningAbility 0.
        Assert.Equal(1, playerManager.miningAbility);
    }

    [Fact]
    public void difficulty_shows_its_name_and_multiplies_score()
    {
        scene.click("difficulty 2");
        Assert.Equal(new[] { "2: Hard", "LV: 2", "x 2" }, new[] { text("difficulty"), text("spoil level"), text("reward") });
        scene.click("start battle");
        // With difficulty 2 and wave 1, one takedown scores 2, which matches the x 2 reward shown.
        waveManager.waveNumber = 1;
        pm.onTakeDown();
        Assert.Equal("2", text("score"));
    }

    [Fact]
    public void tech_tree_levels_are_bought_reach_the_battle_and_survive_a_restart()
    {
        scene.click("open tech tree");
        // Opening the tech tree hides the menu canvas, and closing it brings the menu back.
        Assert.False(ui.menuCanvas.activeSelf);
        scene.click("Savings");
        scene.click("Sharpness");
        scene.click("Workshop");
        // Nodes 0 and 1 reach level 1 while node 8 stays at 0. The two buys take souls from 7 to 3
        // and the single ore to 0, and a direct purchase for node 1 is then refused.
        Assert.Equal(new[] { 1, 1, 0 }, new[] { 0, 1, 8 }.Select(i => pm.ownedTechTree.nodes[i].level));
        Assert.False(pm.purchase(1, new float[] { 1, 1, 0, 0, 0 }));
        Assert.Equal(new[] { "3", "0" }, new[] { text("souls"), text("ore 0") });
        scene.click("close tech tree");
        Assert.True(ui.menuCanvas.activeSelf);
        // restart reloads the saved file, so the bought levels must already be written there; node
        // 3 keeps its level 1 from the save.
        restart();
        Assert.Equal(new[] { 1, 1, 0, 1, 0, 0, 0, 0, 0 }, pm.ownedTechTree.toIntArr());
        scene.click("start battle");
        // Starting cash is 25 rather than the 20 seen without these nodes, and Hunter's attack is
        // 7 rather than the 5 the runic display shows elsewhere.
        Assert.Equal("25", text("cash"));
        Assert.Equal(7, owned("Hunter")[0].stats[0]);
    }

    [Fact]
    public void battle_starts_with_cash_two_runics_and_level_one()
    {
        scene.click("start battle");
        Assert.True(ui.battleCanvas.activeSelf && !ui.menuCanvas.activeSelf && pm.playerXPBar.activeSelf);
        Assert.Equal(new[] { "Hunter", "Vanguard" }, owned().Select(r => r.runicID));
        // The two starting runics go to bench7 and bench6, in that order.
        Assert.Equal(new[] { "bench7", "bench6" }, owned().Select(r => r.placedgrid.name));
        // At level 1, tier 1 has a draw chance of 100 and tier 2 of 0, a level takes 12 XP, the
        // board holds 4, and a refresh costs 1.
        Assert.Equal(new[] { "20", "L 1", "0 / 12", "100", "0", "0 / 4", "$ 1" },
            new[] { "cash", "level", "xp", "chance tier 1", "chance tier 2", "population", "refresh price" }.Select(text));
    }

    [Fact]
    public void buying_xp_levels_up_and_is_refused_without_cash()
    {
        scene.click("start battle");
        // The six clicks spend all 20 cash and add 20 XP. Twelve XP fill level 1 and 8 of level
        // 2's 20 remain, so at least the last click finds no cash. Level 2 moves 4 points of draw
        // chance to tier 2 and raises the board cap to 5.
        for (int i = 0; i < 6; i++) scene.click("buy xp");
        Assert.Equal(new[] { "0", "L 2", "8 / 20", "96", "4", "0 / 5" },
            new[] { "cash", "level", "xp", "chance tier 1", "chance tier 2", "population" }.Select(text));
    }

    [Fact]
    public void shop_sells_offers_and_refreshes_at_a_rising_price_free_after_a_boss()
    {
        scene.click("start battle");
        scene.click("shop button");
        // A level 1 shop offers five runics, all of tier 1.
        Assert.Equal(5, offers().Length);
        Assert.All(offers(), r => Assert.Equal(1, r.tier));
        runic bought = offers()[0];
        Engine.click(bought.gameObject);
        Assert.Equal("19", text("cash"));
        // A bought offer costs 1 cash and lands on bench5.
        Assert.Equal("bench5", bought.placedgrid.name);
        scene.click("refreshGrid");
        // The refresh charges the shown $ 1, the price rises to $ 2, and a fresh set of five
        // offers appears.
        Assert.Equal(new[] { "18", "$ 2" }, new[] { text("cash"), text("refresh price") });
        Assert.Equal(5, offers().Length);
        pm.setCash(1);
        // With only 1 cash the $ 2 refresh is refused and cash stays put; the price text turns red
        // until a second has passed.
        scene.click("refreshGrid");
        Assert.Equal(new[] { "1", "$ 2" }, new[] { text("cash"), text("refresh price") });
        Assert.Equal(Color.red, ui.refreshPriceText.color);
        scene.wait(1);
        Assert.Equal(Color.white, ui.refreshPriceText.color);
        // After onTakeDown(true), the next refresh costs nothing and the price goes back to $ 1.
        pm.onTakeDown(true);
        scene.click("refreshGrid");
        Assert.Equal(new[] { "1", "$ 1" }, new[] { text("cash"), text("refresh price") });
    }

    [Fact]
    public void board_takes_runics_within_the_cap_and_counts_kinds_by_distinct_id()
    {
        scene.click("start battle");
        runic vanguard = owned("Vanguard")[0];
        // A second Hunter lets the test check that two copies of one ID count only once toward
        // Human.
        pm.acquireRunic("Hunter");
        move(owned("Hunter")[0], "board0");
        move(owned("Hunter")[1], "board1");
        Assert.Equal("2 / 4", text("population"));
        Assert.Equal(1, ((abstractKind)pm.kindsList["Human"]).getCount());
        // Vanguard adds a second distinct Human ID, which raises the Human count level to 1. That
        // gives goldenFinger skill level 1 and shows both the kind icon and the ability icon.
        move(vanguard, "board2");
        Assert.Equal(1, pm.getCountLevel("Human"));
        goldenFinger ability = pm.ownedAbilities.OfType<goldenFinger>().Single();
        Assert.Equal(1, ability.skillLevel);
        Assert.Contains("Human 2  L1", icons(ui.kindholder));
        Assert.Equal(new[] { "goldenFinger  L1" }, icons(ui.abilityholder));
        // Moving Vanguard back to the bench drops the ability to level 0 and clears its icon.
        move(vanguard, "bench6");
        Assert.Equal(0, ability.skillLevel);
        Assert.Empty(icons(ui.abilityholder));
        move(vanguard, "board2");
        pm.acquireRunic("Acolyte");
        pm.acquireRunic("Archer");
        move(owned("Acolyte")[0], "board3");
        move(owned("Archer")[0], "board4");
        // Five runics are moved but only four slots fill; the fifth, Archer, does not end on a
        // friendly grid.
        Assert.Equal("4 / 4", text("population"));
        Assert.False(owned("Archer")[0].placedgrid.isFriendly);
    }

    /// <summary>
    /// Reads the text of each direct child of the holder, which is how the kind and ability icons
    /// are listed.
    /// </summary>
    static string[] icons(GameObject holder) =>
        Engine.objects.Where(g => g.transform.parent == holder.transform).Select(g => g.GetComponent<Text>().text).ToArray();

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void a_third_copy_stars_up_and_chains(bool byShop)
    {
        scene.click("start battle");
        scene.click("shop button");
        waveManager.waveNumber = 1;
        // The starting Hunter plus seven more makes eight. Every three one-star copies merge into
        // a two-star, so 8 = 2 × 3 + 2 leaves two two-stars and two one-stars.
        for (int i = 0; i < 7; i++)
        {
            pm.knapsackpanel.getItem(pm.theAtlas.getRunicData("Hunter"));
            useItem("Hunter");
        }
        Assert.Equal(new[] { 2, 2, 1, 1 }, owned("Hunter").Select(r => r.star).OrderDescending());
        // One one-star goes to the board so the test can check that a merge also takes copies off
        // the board.
        move(owned("Hunter", 1)[1], "board0");
        // The ninth copy, bought or used, merges three one-stars into a two-star, which then
        // merges with the other two two-stars into one three-star.
        if (byShop)
        {
            while (!offers().Any(r => r.runicID == "Hunter")) ui.theShop.GetComponent<shop>().refreshOffers();
            Engine.click(offers().First(r => r.runicID == "Hunter").gameObject);
            Assert.Equal("64", text("score"));
        }
        else
        {
            pm.knapsackpanel.getItem(pm.theAtlas.getRunicData("Hunter"));
            useItem("Hunter");
        }
        Assert.Equal(new[] { 3 }, owned("Hunter").Select(r => r.star));
        // Population 0 / 4 shows the boarded copy was consumed; the two runics still on grids are
        // the three-star Hunter and Vanguard.
        Assert.Equal("0 / 4", text("population"));
        Assert.Equal(2, Engine.objects.Count(g => g.GetComponent<runic>() && g.GetComponent<runic>().placedgrid != null));
    }

    [Fact]
    public void workshop_raises_stats_up_to_max_from_a_base_set_by_the_tech_tree()
    {
        scene.click("start battle");
        scene.click("workshop button");
        // The first attack upgrade costs 3 (20 to 17), gives +10 % and lifts Hunter's attack from
        // 5 to 5.5; the next upgrade is priced at 6.
        scene.click("attack upgrade");
        Assert.Equal(new[] { "17", "+10 %", "$ 6" }, new[] { text("cash"), text("attack stat"), text("attack price") });
        Assert.Equal(5.5f, owned("Hunter")[0].stats[0], 3);
        // Three more clicks spend 15 more cash and stop at +30 %, where the price reads MAX.
        for (int i = 0; i < 3; i++) scene.click("attack upgrade");
        Assert.Equal(new[] { "2", "+30 %", "MAX" }, new[] { text("cash"), text("attack stat"), text("attack price") });
        // With tech tree node 8 at 1, the next battle's workshop starts at +10 % while keeping the
        // first price of $ 3.
        pm.ownedTechTree.setByIntArr(new[] { 0, 0, 0, 0, 0, 0, 0, 0, 1 });
        gm.endBattle();
        scene.click("continue");
        scene.click("start battle");
        Assert.Equal(new[] { "+10 %", "$ 3" }, new[] { text("attack stat"), text("attack price") });
    }

    [Fact]
    public void waves_trade_hits_and_kills_give_score_xp_spoils_and_boss_loot()
    {
        // The wave settings are lowered before the battle starts so that one wave finishes within
        // the waits below.
        wm.bossEvery = 1;
        wm.baseHealth = 5;
        pm.baseSpoilsDropRate = 100;
        scene.click("start battle");
        foreach (string id in new[] { "Acolyte", "Warlock" }) pm.acquireRunic(id);
        // All four owned runics (the two starting ones plus Acolyte and Warlock) go to board0
        // through board3.
        for (int i = 0; i < 4; i++) move(owned()[i], "board" + i);
        // Before the first wave the progress bar is yellow. The loop then advances one frame at a
        // time until the wave text appears.
        scene.wait(5);
        Assert.Equal(Color.yellow, ui.waveProgressBar.color);
        while (text("wave") == "") scene.wait(scene.frame);
        Assert.Equal(new[] { "1", "1", "5" }, new[] { text("wave"), text("wave attack"), text("wave health") });
        Assert.Equal(new Color(0, 240, 255), ui.waveProgressBar.color);
        Assert.Equal(3, ui.enemyInfoItems.Count);
        // After 1.5 more seconds the Hunter has already taken a hit.
        scene.wait(1.5f);
        Assert.True(owned("Hunter")[0].health < owned("Hunter")[0].getMaxHealth());
        // After four more seconds the wave is cleared: score 12, 2 of 12 XP, 3 spoils, a free
        // refresh and an item in the backpack.
        scene.wait(4);
        Assert.Equal(new[] { "12", "2 / 12", "3", "$ 0" }, new[] { text("score"), text("xp"), text("spoils"), text("refresh price") });
        Assert.Contains(Engine.objects, g => g.name.StartsWith("item "));
        Assert.NotEqual("0", text("MDPS"));
        // goldenFinger has no cooldown left, while tidalCall is at level 1 with 10 seconds of
        // cooldown remaining.
        Assert.Equal(0, pm.ownedAbilities.OfType<goldenFinger>().Single().coolDownLeft);
        tidalCall call = pm.ownedAbilities.OfType<tidalCall>().Single();
        Assert.Equal((1, 10f), (call.skillLevel, call.coolDownLeft));
    }

    [Fact]
    public void powers_on_a_runic_tick_cap_and_mirror()
    {
        scene.click("start battle");
        runic hunter = owned("Hunter")[0];
        // Creates a power as a ScriptableObject, sets its stacks and its source to the Hunter, and
        // only then attaches it.
        T add<T>(int stacks) where T : power, new()
        {
            T p = ScriptableObject.CreateInstance<T>();
            p.stacks = stacks;
            p.source = hunter;
            hunter.addPower(p);
            return p;
        }
        Bleed bleed = add<Bleed>(3);
        burn fire = add<burn>(5);
        scene.wait(3.4f);
        // Over 3.4 seconds the Hunter's 40 health falls by 9 and by 8 to 23. By then burn is gone
        // and bleed remains with 3 stacks.
        Assert.Equal(40 - 9 - 8, hunter.health);
        Assert.Equal(new power[] { bleed }, hunter.powers);
        Assert.Equal(3, bleed.stacks);
        // mirror turns the bleed into a regen with the same stacks and source; swapping the regen
        // in heals 3 in one second, from 23 to 26.
        regen heal = (regen)bleed.mirror();
        Assert.Equal((3, hunter), (heal.stacks, heal.source));
        bleed.removePower();
        hunter.addPower(heal);
        scene.wait(1);
        Assert.Equal(26, hunter.health);
        absorb shield = add<absorb>(1);
        // With one stack of absorb, hits of 3, 20 and 20 land as 3, 4 and 4, and the last 20 lands
        // in full. Health ends at 26 − 31 = −5 and the shield is gone.
        foreach (float hit in new float[] { 3, 20, 20, 20 }) hunter.loseHealth(hit, true);
        Assert.Equal(26 - 3 - 4 - 4 - 20, hunter.health);
        Assert.DoesNotContain(shield, hunter.powers);
        blinded blind = add<blinded>(1);
        // Blinded cuts each of two 50-damage hits to 1 and then removes itself.
        Assert.Equal(new float[] { 1, 1 }, new[] { blind.calculateDamageDealt(50), blind.calculateDamageDealt(50) });
        Assert.DoesNotContain(blind, hunter.powers);
        blindImmune immune = add<blindImmune>(1);
        Assert.Equal(("blindImmune", Color.black), (immune.id, immune.getPowerIndicatorColor()));
        // The indicator colors are red for bleed and burn, green for absorb, and black for blinded
        // and blindImmune.
        Assert.Equal(new[] { Color.red, Color.red, Color.green, Color.black }, new power[] { bleed, fire, shield, blind }.Select(p => p.getPowerIndicatorColor()));
    }

    [Fact]
    public void battle_ends_on_an_empty_board_and_spoils_unlock_continue()
    {
        scene.click("start battle");
        // Nothing is moved to the board, so the battle ends on its own within 10.2 seconds. The
        // score and spoils added here appear on the end screen, after which the score resets to 0.
        pm.addScore(5);
        pm.gainSpoil(2);
        scene.wait(10.2f);
        Assert.True(ui.endBattle.activeSelf && !ui.battleCanvas.activeSelf && !gameManager.inBattle);
        Assert.Equal(new[] { "1", "5", "2" }, new[] { text("end wave"), text("end score"), text("end spoils") });
        Assert.Equal(0, pm.score);
        scene.click("continue");
        // The first open spoil click disables continue and keeps the menu hidden; a second click
        // enables continue again.
        scene.click("open spoil");
        Assert.False(ui.endGameContinue.interactable || ui.menuCanvas.activeSelf);
        scene.click("open spoil");
        Assert.True(ui.endGameContinue.interactable);
        // The two spoils add 2 to the save's 7 souls and 1 ore, in any mix of souls and ore.
        Assert.Equal(7 + 1 + 2, pm.soul + pm.mines.Sum());
        scene.click("continue");
        Assert.True(ui.menuCanvas.activeSelf && !ui.endBattle.activeSelf);
        float[] mines = pm.mines;
        // restart reloads the written save, so both the ore and the total survive it.
        restart();
        Assert.Equal(mines, pm.mines);
        Assert.Equal(7 + 1 + 2, pm.soul + pm.mines.Sum());
    }

    [Fact]
    public void backpack_items_are_acquired_or_equipped_and_cleared_at_a_new_battle()
    {
        scene.click("start battle");
        // After these two calls the backpack holds at least two items. Clicking the first adds a
        // third runic, and clicking the second while the Hunter is selected equips it.
        pm.getRandomRunicInBP();
        pm.onTakeDown(true);
        GameObject[] items = Engine.objects.Where(g => g.name.StartsWith("item ")).ToArray();
        Engine.click(items[0]);
        Assert.Equal(3, owned().Length);
        runic hunter = owned("Hunter")[0];
        Engine.click(hunter.gameObject);
        Engine.click(items[1]);
        Assert.Contains(hunter.equipped1, pm.theAtlas.allEquipmentsLibrary);
        // Both items are consumed when used.
        Assert.DoesNotContain(Engine.objects, g => g.name.StartsWith("item "));
        // An item still unused when the battle ends is gone once the next battle starts.
        pm.getRandomRunicInBP();
        gm.endBattle();
        scene.click("continue");
        scene.click("start battle");
        Assert.DoesNotContain(Engine.objects, g => g.name.StartsWith("item "));
    }

    [Fact]
    public void panels_slide_apart_and_only_the_selected_runic_clears_the_selection()
    {
        scene.click("start battle");
        // Switching to abilities turns the kind toggle off and leaves the kind panel at x 0.
        scene.click("Toggle");
        scene.click("abilities toggle");
        Assert.Equal((false, true), (ui.kindSwitch.isOn, ui.abilitySwitch.isOn));
        Assert.Equal(0, ui.kindDisplayer.transform.localPosition.x);
        runic hunter = owned("Hunter")[0], vanguard = owned("Vanguard")[0];
        Engine.click(hunter.gameObject);
        Assert.StartsWith("Hunter *1  ATK 5", text("runic display"));
        // The backpack and workshop toggles exclude each other, and opening the workshop hides the
        // runic display. The shop and enemy info can be open together, and the shop button toggles
        // the shop.
        scene.click("backpack button");
        scene.click("workshop button");
        Assert.Equal((false, true, false), (ui.bpSwitch.isOn, ui.wsSwitch.isOn, ui.runicDisplayer.activeSelf));
        scene.click("shop button");
        scene.click("enemy button");
        Assert.True(ui.theShop.activeSelf && ui.enemyInfoPanel.activeSelf);
        scene.click("shop button");
        Assert.False(ui.theShop.activeSelf);
        Engine.click(hunter.gameObject);
        // Destroying another runic keeps the selection, but destroying the selected one clears it
        // and hides the display.
        Object.Destroy(vanguard.gameObject);
        Assert.Equal(hunter, ui.selectedRunic);
        Object.Destroy(hunter.gameObject);
        Assert.True(ui.selectedRunic == null && !ui.runicDisplayer.activeSelf);
    }

    [Fact]
    public void long_hold_ring_shows_a_hold_in_progress()
    {
        // The ring fills by held time over required time: 0.3 / 1.2 = 0.25. A held time of 0, or
        // one past the required 1.2, hides the ring.
        ui.onFLongHold(0.3f, 1.2f);
        Assert.True(ui.longHoldRing.activeSelf);
        Assert.Equal(0.25f, ui.longHoldRing.GetComponent<Image>().fillAmount, 3);
        ui.onFLongHold(0, 1.2f);
        Assert.False(ui.longHoldRing.activeSelf);
        ui.onFLongHold(0.3f, 1.2f);
        ui.onFLongHold(1.5f, 1.2f);
        Assert.False(ui.longHoldRing.activeSelf);
    }
}
