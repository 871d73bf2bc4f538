/*
 * Checks the rules the jobs rely on: the level table, the spoil kinds, the save written after a
 * wave, and playerManager calls that only tests make. No save is passed in, so each test runs on
 * the plain copied StreamingAssets.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The rules the jobs rest on, and the calls that nothing in the game makes.</summary>
public class rules : game
{
    [Fact]
    public void level_table_sets_each_level_and_stops_at_sixteen()
    {
        scene.click("start battle");
        // 65 XP fill levels 1, 2 and 3 at 12, 20 and 28, leaving 5 of level 4's 36. Level 4 takes
        // its draw chance from table index 3 and lets the board hold 7.
        pm.addXP(12 + 20 + 28 + 5);
        Assert.Equal((4, 5f, 36f), (pm.playerLevel, pm.playerXP, pm.xpUntilUpgrade));
        Assert.Equal(pm.theAtlas.allLevelDatas[3].chance, pm.drawChance);
        Assert.Equal(7, pm.getMaxPopulation());
        // The level stops at 16 no matter how much XP is added.
        pm.addXP(100000);
        Assert.Equal(16, pm.playerLevel);
    }

    [Theory]
    [InlineData(SpoilKind.Soul, 3, 0, 0)]
    [InlineData(SpoilKind.MineI, 0, 0, 3)]
    [InlineData(SpoilKind.MineIV, 0, 3, 3)]
    public void spoils_give_souls_or_the_ore_of_their_kind(SpoilKind kind, float souls, int ore, float amount)
    {
        // Soul spoils go to the soul count, MineI fills ore 0 and MineIV fills ore 3; none of them
        // adds score.
        pm.receiveSpoilContent(new spoilData { spoilKind = kind, quantity = 3 });
        Assert.Equal(souls, pm.soul);
        Assert.Equal(amount, pm.mines[ore]);
        Assert.Equal(0, pm.score);
    }

    [Fact]
    public void the_save_after_a_wave_keeps_souls_ore_and_tech_tree()
    {
        pm.getSoul(4, false);
        pm.getMines(2, 5, false);
        pm.ownedTechTree.setByIntArr(new[] { 2, 0, 0, 1 });
        // endOfWave writes a playerData.json identical to what ReadData returns, and restart then
        // reads it back.
        pm.endOfWave();
        Assert.Equal(File.ReadAllText(Path.Combine(folder, "playerData.json")), pm.ReadData());
        restart();
        // A four-value tech tree array sets the first four nodes and leaves the fifth at 0.
        Assert.Equal((4f, 5f, 1), (pm.soul, pm.mines[2], playerManager.miningAbility));
        Assert.Equal(new[] { 2, 0, 0, 1, 0 }, pm.ownedTechTree.toIntArr().Take(5));
    }

    [Fact]
    public void calls_without_a_caller_in_the_game_work()
    {
        scene.click("start battle");
        pm.getCash(5);
        Assert.Equal("25", text("cash"));
        pm.getSoul(3);
        // useSoul refuses a negative amount and any amount above the balance: 3 drops to 1, and
        // then 2 is refused.
        Assert.Equal((false, true, false, 1f), (pm.useSoul(-1), pm.useSoul(2), pm.useSoul(2), pm.soul));
        Assert.Equal((true, false), (pm.canAffordSoul(1), pm.canAffordSoul(2)));
        waveManager.waveNumber = 4;
        // With wave 4, 3 ore of kind 2 goes into both mines and minesAquired, and the score
        // reaches 36.
        pm.getMines(2, 3);
        pm.getMines(5, 3);
        Assert.Equal((3f, 3f, 36f), (pm.mines[2], pm.minesAquired[2], pm.score));
        Assert.Equal((true, false, false), (pm.canAffordMine(3, 2), pm.canAffordMine(4, 2), pm.canAffordMine(1, 5)));

        foreach (string id in new[] { "Acolyte", "Archer", "Warlock" }) pm.acquireRunic(id);
        // Acolyte, Archer and Warlock go to board2 through board4 without either starting runic,
        // so Mystic counts level 1 and Human 0.
        for (int i = 2; i < 5; i++) move(owned()[i], "board" + i);
        Assert.Equal((1, 0), (pm.getCountLevel("Mystic"), pm.getCountLevel("Human")));
        // Each chance gains 5 here, and the factor becomes 0.5.
        Assert.Equal(new float[] { 6, 7 }, pm.calcSpecialAttackChance(new float[] { 1, 2 }, new[] { "Mystic", "Human" }));
        Assert.Equal(new float[] { 0.5f }, pm.calcSpecialAttackFactor(new float[] { 0 }, new[] { "Mystic" }));
        Assert.Equal(0.1f, pm.getHasteBonus(new[] { "Elf", "Dwarf" }), 4);

        pm.setElementVitality(10);
        pm.incrementElementVitality(5);
        owned("Hunter")[0].equipped1 = pm.theAtlas.allEquipmentsLibrary[0];
        // Vitality is 10 + 5 = 15; after the equip, the decay amount expected is 0.9 × 0.5 × 0.8.
        Assert.Equal((15f, 0.9f * 0.5f * 0.8f), (pm.elementVitality, pm.calculateElementVitalityDecayAmount()));

        pm.getRandomRunicInBP();
        Assert.Contains(UnityEngine.Engine.objects, g => g.name.StartsWith("item "));

        // Upgrade items 1 and 2 each get a two-step table of 0 and 50 percent, priced at 7. One
        // click on each buys its step, after which both read MAX at +50 %, whichever of setStat
        // and setPrice came first.
        upgradeItem armor = pm.ingameworkshop.upgradeItems[1];
        armor.setStat(new float[] { 0, 50 });
        armor.setPrice(new float[] { 0, 7 });
        Assert.Equal(new[] { "$ 7", "+0 %" }, new[] { text("armor price"), text("armor stat") });
        upgradeItem health = pm.ingameworkshop.upgradeItems[2];
        health.setPrice(new float[] { 0, 7 });
        health.setStat(new float[] { 0, 50 });
        pm.getCash(14);
        scene.click("armor upgrade");
        scene.click("health upgrade");
        Assert.Equal(new[] { "MAX", "+50 %", "MAX", "+50 %" }, new[] { text("armor price"), text("armor stat"), text("health price"), text("health stat") });
    }
}
