/*
 * Checks the camp's upgrade tips. After each save, the tips handler works out again whether the
 * character can level up, whether a compound is possible, and whether the weapon can be upgraded,
 * embedded or refined, based on cash and items. Helpers come from CompoundTests. The last test
 * covers twist gestures that unlock an effect, save once, and stop when the screen is left.
 */
using UnityEngine;
using Xunit;
using static CompoundTests;

public class UpgradeTipsTests : Fresh
{
    static GUIUpgradeTipsHandler Tips => GUIMainEventHandler.Instance.GetComponent<GUIUpgradeTipsHandler>();

    static void SaveAndWait(Inventory inv)
    {
        // The tips are re-evaluated after a save, so the test runs 0.2 s before it reads them.
        inv.saveGame();
        EngineLoop.Run(0.2f);
    }

    [Fact]
    public void CharUpgradeTipFollowsTheCashOfTheNextLevelAfterEachSave()
    {
        Inventory inv = ToCamp(i => { });
        // 200 cash is exactly enough for the next level, and 199 is not.
        inv.cash = 200;
        SaveAndWait(inv);
        Assert.True(Tips._canUpgradeChar);
        inv.cash = 199;
        SaveAndWait(inv);
        Assert.False(Tips._canUpgradeChar);
    }

    [Fact]
    public void MaterialStackAtTheRequirementSetsTheCompoundTip()
    {
        // Nine of item 4205 does not meet the requirement; the tenth does.
        Inventory inv = ToCamp(i => Give(i, 4205, 9));
        SaveAndWait(inv);
        Assert.False(Tips._canCompound);
        Give(inv, 4205, 1);
        SaveAndWait(inv);
        Assert.True(Tips._canCompound);
    }

    [Fact]
    public void WeaponTipsNeedCashASlotItemAndSpareEquipment()
    {
        Inventory inv = ToCamp(i => { });
        SaveAndWait(inv);
        Assert.True(Tips._canUpgradeWeapon);
        Assert.False(Tips._canEmbedWeapon);
        Assert.False(Tips._canRefineWeapon);
        // Item 4091 is used below as a slot gem, and 4047 is the spare equipment.
        Give(inv, 4091, 1);
        Give(inv, 4047, 1);
        SaveAndWait(inv);
        Assert.True(Tips._canEmbedWeapon);
        Assert.True(Tips._canRefineWeapon);
        InvItemData weapon = inv.invItemDataArray.Find(inv.isItemEquiped);
        InvItemInfo gem = inv.invItemInfoRes.getItemInfo(4091);
        // With both slots filled and no cash, neither embed nor upgrade is possible.
        weapon.slotItemInfos = new[] { gem, gem };
        inv.cash = 0;
        SaveAndWait(inv);
        Assert.False(Tips._canEmbedWeapon);
        Assert.False(Tips._canUpgradeWeapon);
    }

    [Fact]
    public void TwistOfTheMatchingToyUnlocksAndSavesOnceAndLeavingStopsTheRecognizer()
    {
        Inventory inv = ToCamp(i => { });
        int saves = 0;
        System.Action count = () => saves++;
        Inventory.saveGameEvent += count;
        try
        {
            Open<GUIUnlockEffectStateHandler>(new GUIStateHandler.EnterStateStringParam { _stringParam = "1002" });
            TwistController twist = GameObject.Find("FingerGesturesTwistController").GetComponent<TwistController>();
            twist.Twist(1, 40);
            twist.Twist(2, 70);
            Assert.Equal(0, saves);
            // The earlier twists do not save anything; this pair with finger 1 is what unlocks
            // effect 1002.
            twist.Twist(1, 70);
            twist.Twist(1, -70);
            EngineLoop.Frame();
            Assert.Equal(1, saves);
            Assert.True(Shows("Effect unlocked!"));
            Assert.Equal(new[] { 1002 }, inv.unlockedEffectArray);
            Assert.Contains("unlockedEffects=1002", PlayerPrefs.GetString(Inventory.SAVE_KEY));
            Tap("OK");
            Tap("btnClose");
            Assert.False(twist.isRunning());
            // Once the screen is closed the recognizer has stopped, so another twist adds no save.
            twist.Twist(1, 70);
            Assert.Equal(1, saves);
        }
        finally
        {
            Inventory.saveGameEvent -= count;
        }
    }
}
