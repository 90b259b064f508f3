/*
 * Tests the camp sort popup. The constructor adds a character, a supporter and an item to the
 * inventory with set levels, then wraps every entry of the three arrays into one input list.
 * Display clears got and calls display with a filter method, a hash and a callback that copies the
 * sorted list, so got stays null when no callback fires. Entries are compared by the number in
 * their icon name, so order and filtering are asserted as id arrays.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Filter = GUIPopupSortStateHandler.FilterMethod;

/// <summary>The sort popup shown in the camp over the player's characters, supporters and items.</summary>
public class SortPopupTests : Fresh
{
    readonly List<ItemCharSupporterInfo> input = new List<ItemCharSupporterInfo>();
    List<ItemCharSupporterInfo> got;

    public SortPopupTests()
    {
        StartToCamp();
        Inventory inv = Inventory.mainInstance;
        inv.addChar(inv.charInfoRes.getCharInfo(1023), 4).level = 20;
        inv.addSupporter(inv.supporterInfoRes.getSupporterInfo(2001), 2).level = 5;
        inv.addItem(inv.invItemInfoRes.getItemInfo(4057), 1, 3).level = 10;
        // The list is built as characters, then supporters, then items, the same order "By type"
        // returns: 1001, 1004, 1023, 2001, 4016, 4057, 4035.
        input.AddRange(inv.charAttribArray.Select(c => new ItemCharSupporterInfo { CharAttrib = c }));
        input.AddRange(inv.supporterAttribArray.Select(s => new ItemCharSupporterInfo { SupporterAttrib = s }));
        input.AddRange(inv.invItemDataArray.Select(i => new ItemCharSupporterInfo { ItemData = i }));
    }

    void Display(Filter method, int hash, List<ItemCharSupporterInfo> list = null)
    {
        got = null;
        GUIPopupSortStateHandler.Instance.display(method, hash, list ?? input, sorted => got = sorted.ToList());
        EngineLoop.Frame();
    }

    /// <summary>
    /// Skips the first four characters of the icon name and parses the rest. A name without a
    /// number there throws instead of comparing.
    /// </summary>
    static int Id(ItemCharSupporterInfo e) => int.Parse(e.getDisplayIcon().name.Substring(4));
    int[] Got => got.Select(Id).ToArray();

    [Fact]
    public void ANewHashTicksEveryBoxAndTheFirstOrder()
    {
        Display(Filter.DEFAULT, 1);
        Assert.NotNull(Drawn("By type"));
        // On a new hash every box starts ticked, and the first and last rarity and star boxes are
        // checked as samples.
        foreach (string box in new[] { "chkRare0", "chkRare4", "chkStar0", "chkStar4" }) Assert.NotNull(Drawn(box + "On"));
        Tap("btnOk");
        Assert.Equal(new[] { 1001, 1004, 1023, 2001, 4016, 4057, 4035 }, Got);
        Assert.Null(Drawn("btnOk"));
    }

    [Fact]
    public void UntickingABoxDropsItsEntries()
    {
        Display(Filter.DEFAULT, 1);
        // Unticking Epic removes chkRare3On and drops 1004 and 4057 from the result.
        Tap("Epic");
        Assert.Null(Drawn("chkRare3On"));
        Tap("btnOk");
        Assert.Equal(new[] { 1001, 1023, 2001, 4016, 4035 }, Got);
    }

    [Fact]
    public void EachOrderSortsAsItsNameSays()
    {
        string[] orders = { "By type", "Equipped first", "Quality: high to low", "Quality: low to high", "Level: high to low", "Level: low to high" };
        int[][] expected =
        {
            new[] { 1001, 1004, 1023, 2001, 4016, 4057, 4035 },
            new[] { 1001, 4016, 1004, 1023, 2001, 4057, 4035 },
            new[] { 1023, 4057, 2001, 1001, 1004, 4016, 4035 },
            new[] { 1001, 1004, 4016, 4035, 2001, 4057, 1023 },
            new[] { 1023, 4057, 2001, 1001, 1004, 4016, 4035 },
            new[] { 1001, 1004, 4016, 4035, 2001, 4057, 1023 },
        };
        for (int i = 0; i < orders.Length; i++)
        {
            Display(Filter.DEFAULT, 1);
            Tap("txtSort");
            // The order's label is drawn both as the current choice and in the open dropdown. The
            // last one drawn is the dropdown entry, so index Count-1 taps it.
            Tap(orders[i], GUI.lastFrame.Count(d => d.text == orders[i]) - 1);
            Assert.NotNull(Drawn(orders[i]));
            Tap("btnOk");
            Assert.Equal(expected[i], Got);
        }
    }

    [Fact]
    public void CancelCallsNoDelegate()
    {
        Display(Filter.DEFAULT, 1);
        Tap("btnCancel");
        Assert.Null(got);
        Assert.Null(Drawn("btnOk"));
    }

    [Fact]
    public void TheSameHashKeepsTheTicksAndTheList()
    {
        Display(Filter.DEFAULT, 1);
        Tap("Epic");
        Tap("btnCancel");
        // The same hash keeps the unticked box and the list from the first display, so the
        // one-entry list passed here is ignored and the result matches the Epic case.
        Display(Filter.DEFAULT, 1, input.Take(1).ToList());
        Assert.Null(Drawn("chkRare3On"));
        Tap("btnOk");
        Assert.Equal(new[] { 1001, 1023, 2001, 4016, 4035 }, Got);
    }

    [Fact]
    public void CategoryFiltersKeepTheirKindAndDropTheUntickedKinds()
    {
        // With the weapon filter and Knife tapped, only 4016 remains. With hash 3 and Characters
        // unticked, the three characters 1001, 1004 and 1023 are dropped.
        Display(Filter.CANG_KU_WEAPON, 2);
        Tap("Knife");
        Tap("btnOk");
        Assert.Equal(new[] { 4016 }, Got);
        Display(Filter.CANG_KU_JIANG_FU, 3);
        Tap("Characters");
        Tap("btnOk");
        Assert.Equal(new[] { 2001, 4016, 4057, 4035 }, Got);
    }

    [Fact]
    public void TopRarityAndQualityUseTheLastBoxesAndStacksHaveNoQuality()
    {
        Display(Filter.DEFAULT, 1);
        // Unticking Legendary and the lowest star box leaves 2001, 4057 and 4035.
        Tap("Legendary");
        Tap("chkStar0");
        Tap("btnOk");
        Assert.Equal(new[] { 2001, 4057, 4035 }, Got);
    }
}
