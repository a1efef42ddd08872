/*
 * Covers spending in the home menus: real-money packs that are requested but not paid, free and ad
 * coins, skins, themes, garden items and coin-priced purchases. Player is the live save data.
 * Saved and OnDisk turn the player and shop data, in memory and in ES3 storage, into JSON, so a
 * whole before-and-after comparison is one string equality. Shown reads a GameObject field by name
 * from a component and reports whether it is active in the hierarchy. Several tests call
 * GameHost.Setup(DataDir) to restart on the same storage and check what persisted.
 */
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
    static PlayerSaveData Player => DataSaveManager.playerSaveData;
    static bool Shown(object c, string field) => ((GameObject)Wire.Get(c, field)).activeInHierarchy;
    static string Saved() => JsonConvert.SerializeObject(new object[] { Player, DataSaveManager.shopSaveData });
    static string OnDisk() => JsonConvert.SerializeObject(new object[] { ES3.Load<PlayerSaveData>("PlayerSaveData", null), ES3.Load<ShopSaveData>("ShopSaveData", null) });

    [Fact]
    public void ShopPacksAnswerUnpaidFreeCoinsComeOnceADayAndCoinsAfterAnAd()
    {
        StartAtHome();
        // An unpaid coin pack followed by a restore makes a single store request, for coin pack 1,
        // and leaves 100 coins; the free claim then adds 100.
        Run("tap HomeManager.SelectTab_Shop", "wait 1", "tap ShopContent.BuyCoinPack_1", "tap ShopContent.RestorePurchase");
        Assert.Equal(new[] { Purchaser.instance.coin_pack_1 }, AppStore.Requests);
        Assert.Equal(100, Player.m_coin);
        Run("tap ShopContent.ClaimCoinFree", "wait 1");
        Assert.Contains("ShopContent/txtCoin = 200", Screen);

        // After a restart the free-coin button is hidden because the claim was already used, while
        // the ad claim still adds 100 and the 300 is saved.
        GameHost.Setup(DataDir);
        Run("wait 5", "tap HomeManager.SelectTab_Shop", "wait 1");
        var shop = GameHost.Find<ShopContent>();
        Assert.False(Shown(shop, "GO_Button_Coin_Free"));
        Run("tap ShopContent.ClaimCoinByAds", "wait 1");
        Assert.Contains("ShopContent/txtCoin = 300", Screen);
        Assert.Equal(300, ES3.Load<PlayerSaveData>("PlayerSaveData", null).m_coin);
    }

    [Fact]
    public void SkinsAreBoughtWithCoinsSelectedWhenOwnedAndWornInTheLevel()
    {
        // With 600 coins, buying Skin_2 leaves 100; choosing the owned Skin_1 and then Skin_2
        // again costs nothing, and both skins stay in the owned list.
        Player.m_coin = 600;
        StartAtHome();
        Run("tap HomeManager.SelectTab_Skin", "wait 1", "tap ItemSelectSkin[1].Click", "tap SkinHoleContent.Click");
        Assert.Equal((100, "Skin_2"), (Player.m_coin, Player.idChosen_skinhole));
        Assert.Contains("SkinHoleContent/txtCoin = 100", Screen);
        Run("tap ItemSelectSkin[0].Click", "tap SkinHoleContent.Click");
        Assert.Equal((100, "Skin_1"), (Player.m_coin, Player.idChosen_skinhole));
        Run("tap ItemSelectSkin[1].Click", "tap SkinHoleContent.Click");
        var saved = ES3.Load<PlayerSaveData>("PlayerSaveData", null);
        Assert.Equal((100, "Skin_2"), (saved.m_coin, saved.idChosen_skinhole));
        Assert.Equal(new[] { "Skin_1", "Skin_2" }, saved.listIdSkinHole);
        Run("tap HomeManager.SelectTab_Home", "wait 1", "tap HomeContent.Play", "wait 4");
        var hole = GameHost.Find<HoleController>().transform;
        // The skin child is matched by name prefix, so suffixes such as (Clone) still match.
        Assert.Contains(hole.GetComponentsInChildren<Transform>(), t => t.name.StartsWith("Skin_2"));
    }

    [Fact]
    public void ThemesListTheirUnlockLevelAndANewThemeShowsItsPopupOnce()
    {
        // At level 5 the start shows the Beach theme unlock popup and saves Theme_2 as claimed;
        // the theme tab lists four themes with unlock levels 1, 6, 11 and 16 and locks the last
        // two.
        Player.m_level = 5;
        StartAtHome();
        Assert.Contains("txtNameTheme = Beach Theme Unlocked!", Screen);
        Assert.Contains("Theme_2", ES3.Load<PlayerSaveData>("PlayerSaveData", null).listIdThemeClaim);
        Run("tap PopupUnlockNewTheme.OnClose", "wait 1", "tap HomeManager.SelectTab_Theme", "wait 1");
        var screen = Screen;
        foreach (var t in new[] { "City", "Beach", "Farm", "Kitchen", "Coming soon", "level 1", "level 6", "level 11", "level 16" }) Assert.Contains(t, screen);
        Assert.Equal(new[] { false, false, true, true }, GameHost.Active(typeof(ItemTheme)).Select(t => Shown(t, "GO_Lock")));

        // After a restart the already-claimed theme must not pop up again.
        GameHost.Setup(DataDir);
        Run("wait 5");
        Assert.DoesNotContain("[PopupUnlockNewTheme]", Screen);
    }

    [Fact]
    public void GardenItemsUnlockedByLevelAreBoughtWithCoins()
    {
        // With 250 coins the first garden item can be bought and the second waits for level 3;
        // buying leaves 50 coins and saves exactly one item, Garden_1.
        Player.m_coin = 250;
        StartAtHome();
        Run("tap HomeManager.SelectTab_Achievement", "wait 1");
        var items = GameHost.Active(typeof(ItemGardenMenu));
        Assert.Equal(new[] { true, false }, items.Take(2).Select(i => Shown(i, "GO_ButtonBuy")));
        Assert.Contains("txtLevelUnlock = Unlock at Level 3", Screen);
        Run("tap ItemGardenMenu[0].Buy", "wait 1");
        Assert.Equal(50, Player.m_coin);
        Assert.Equal("Garden_1", ES3.Load<PlayerSaveData>("PlayerSaveData", null).listItemGardenData.Single().id);
        Assert.DoesNotContain("txtName = Tree", Screen);

        GameHost.Setup(DataDir);
        // After a restart the bought item offers +20; claiming gives 70 coins, hides the claim
        // button and starts a countdown reading 23:59, and a further restart keeps the button
        // hidden.
        Run("wait 5", "tap HomeManager.SelectTab_Achievement", "wait 1");
        Assert.Single(GameHost.Find<GardenContent>().itemGardens);
        Assert.Contains("TF_ListLevelItem/ItemGarden(Clone)/txtAmountCoin = +20", Screen);
        Run("tap ItemGarden.ClaimCoin", "wait 1");
        Assert.Equal(70, ES3.Load<PlayerSaveData>("PlayerSaveData", null).m_coin);
        Assert.Contains("CoinBar/txtCoin = 70", Screen);
        Assert.False(Shown(GameHost.Find<ItemGarden>(), "GO_ClaimCoin"));
        Assert.Contains("txtTimeToClaim = 23:59:", Screen);
        GameHost.Setup(DataDir);
        Run("wait 5", "tap HomeManager.SelectTab_Achievement", "wait 1");
        Assert.False(Shown(GameHost.Find<ItemGarden>(), "GO_ClaimCoin"));
        Assert.Contains("txtTimeToClaim = 23:59:", Screen);
    }

    [Theory]
    [InlineData(500, "tap HomeManager.SelectTab_Skin", "wait 1", "tap ItemSelectSkin[1].Click", "tap SkinHoleContent.Click")]
    [InlineData(300, "tap HomeManager.OpenProfile", "wait 1", "tap ItemSelectAvatar[3].Click", "tap PopupProfile.Buy")]
    [InlineData(200, "tap HomeManager.SelectTab_Achievement", "wait 1", "tap ItemGardenMenu[0].Buy")]
    [InlineData(500, "tap HomeManager.OpenDailyActive", "wait 1", "tap ContentTreasureHunt.OpenLuckyTreasure", "tap ContentTreasureHunt.BuyInPopupBuyLuckyTreasure")]
    [InlineData(1500, "tap HomeContent.Play", "wait 7", "tap PopupGameplay.Booster_UpSize", "tap PopupBuyBooster.Buy")]
    [InlineData(1000, "tap HomeContent.ClickPlusLife", "wait 1", "tap PopupRefillLive.BuyByCoin")]
    public void PurchasesWithCoinsNeedEnoughCoins(int price, params string[] commands)
    {
        Player.m_booster_UpSize = 0;
        StartAtHome();
        // Every command but the last runs first, and coins sit at one below the price: the last
        // tap must change neither save block and must show the not-enough-coins popup, or, for
        // refilling lives, a disabled buy button.
        Player.m_coin = price - 1;
        Run(commands.SkipLast(1).ToArray());
        var before = Saved();
        Run(commands.Last(), "wait 1");
        Assert.Equal(before, Saved());
        if (commands.Last().Contains("RefillLive")) Assert.True(Shown(GameHost.Find<PopupRefillLive>(), "GO_Buy_Disable"));
        else Assert.Contains("[PopupNotEnoughCoin]", Screen);

        // With exactly the price, the same tap succeeds and leaves 0 coins, both saved and shown.
        Player.m_coin = price;
        Run(commands.Last(), "wait 1");
        Assert.Equal(0, ES3.Load<PlayerSaveData>("PlayerSaveData", null).m_coin);
        Assert.Contains("CoinBar/txtCoin = 0", Screen);
    }

    [Theory]
    [InlineData("HomeManager.SelectTab_Shop", "ShopContent.BuyBegninerPack")]
    [InlineData("HomeManager.SelectTab_Shop", "ShopContent.BuySmallPack")]
    [InlineData("HomeManager.SelectTab_Shop", "ShopContent.BuyMediumPack")]
    [InlineData("HomeManager.SelectTab_Shop", "ShopContent.BuySuperPack")]
    [InlineData("HomeManager.SelectTab_Shop", "ShopContent.BuySkinPack")]
    [InlineData("HomeManager.SelectTab_Shop", "ShopContent.BuyRemoveAds")]
    [InlineData("HomeManager.SelectTab_Shop", "ShopContent.BuyCoinPack_2")]
    [InlineData("HomeManager.SelectTab_Shop", "ShopContent.BuyCoinPack_3")]
    [InlineData("HomeManager.SelectTab_Shop", "ShopContent.BuyCoinPack_4")]
    [InlineData("HomeManager.SelectTab_Shop", "ShopContent.BuyCoinPack_5")]
    [InlineData("HomeManager.OpenIAPBeginnerPack", "PopupIAP_BeginnerPack.Buy")]
    [InlineData("HomeManager.OpenIAPRemoveAds", "PopupIAP_RemovePack.Buy")]
    [InlineData("HomeManager.OpenIAPMegaPiggy", "PopupIAP_MegaPiggy.Buy")]
    public void UnpaidPurchasesGrantNothing(string open, string buy)
    {
        Player.m_levelPiggyPack = 30;
        StartAtHome();
        // Each pack, opened from the shop or from its own popup, must send one store request and,
        // while unpaid, leave both the in-memory and the stored player and shop data unchanged.
        Run("tap " + open, "wait 1");
        var (before, disk) = (Saved(), OnDisk());
        Run("tap " + buy, "wait 1");
        Assert.Single(AppStore.Requests);
        Assert.Equal((before, disk), (Saved(), OnDisk()));
    }

    [Fact]
    public void APaidCoinPackGrantsItsCoins()
    {
        StartAtHome();
        AppStore.TestPays = true;
        // With payment on, coin pack 1 brings the balance to 1100, both on disk and in the shop
        // label.
        Run("tap HomeManager.SelectTab_Shop", "wait 1", "tap ShopContent.BuyCoinPack_1", "wait 1");
        Assert.Equal(1100, ES3.Load<PlayerSaveData>("PlayerSaveData", null).m_coin);
        Assert.Contains("ShopContent/txtCoin = 1100", Screen);
    }
}
