/*
 * Drives the whole game through xUnit facts built on GameTest. Each test issues typed commands
 * through Run ("load", "click", "link", "drag"), moves game time on with Wait, and then asserts on
 * GlobalData, the PlayerPrefs file, GameLogic fields and UI texts found by path. Tests that need a
 * restart call Relaunch, and the values they check afterwards are whatever was saved before it.
 * Events collects the arguments of a named game event, so a test can check how often the event
 * fired and in what order.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using StaticData;
using Garden;
using GoogleMobileAds.Api;
using Xunit;

/// <summary>
/// One test per job the game does, from the start on typed commands.
/// </summary>
public class JobTests : GameTest
{
    [Fact]
    public void Launch_LoadsAndSavesProgress_SecondLaunchReadsItBack()
    {
        // A first launch starts from 5 super flowers, level 1 of 20, bottle level 1 and no
        // proverbs. It has already counted itself in LaunchCount and written sSuperFlowerCount to
        // PlayerPrefs.txt in the data directory.
        Assert.Equal((5, 1, 1, 0, 20), (GlobalData.SuperFlowerCount, GlobalData.CurLevel, GlobalData.MagicBottleLevel, GlobalData.ProverbCount, GlobalData.TotalLevelCount));
        Assert.Equal(1, PlayerPrefs.GetInt("LaunchCount"));
        string file = Path.Combine(mDataDir, "PlayerPrefs.txt");
        Assert.Contains("sSuperFlowerCount 5", File.ReadAllText(file));
        GlobalData.AddSuperFlower(2, false);
        // The file is read right after the scene load and holds the 5 + 2 = 7 flowers from the
        // line above.
        Run("load Menu");
        Assert.Contains("sSuperFlowerCount 7", File.ReadAllText(file));
        GlobalData.AddSuperFlower(1, false);
        GlobalData.CurLevel = 3;
        // Sending OnApplicationFocus(false) to the GlobalData object saves just as losing focus
        // would, so the file now holds 7 + 1 = 8.
        GameObject.Find("GlobalObjs/GlobalData").SendMessage("OnApplicationFocus", false);
        Assert.Contains("sSuperFlowerCount 8", File.ReadAllText(file));

        Relaunch();
        // CurLevel 3 was changed only in memory before the focus save, so reading it back after
        // Relaunch shows that the save covered it; LaunchCount goes from 1 to 2.
        Assert.Equal((8, 3, 2), (GlobalData.SuperFlowerCount, GlobalData.CurLevel, PlayerPrefs.GetInt("LaunchCount")));
    }

    [Fact]
    public void Intro_GirlWalksAndLooksUp_GuideShows_CloseOrSkipGoesToAward()
    {
        GirlController girl = Find<GirlController>("Girl");
        // Five seconds is enough for the intro walk to end. The girl stops at x 0.5 (checked to 3
        // decimals) in the stand_lookup state, and the first guide text is showing.
        Wait(5);
        Assert.Equal(0.5f, girl.transform.position.x, 3);
        Assert.True(girl.m_GirlAnimator.GetCurrentAnimatorStateInfo(0).IsName("stand_lookup"));
        Assert.Equal(StringMgr.Get("Intro1"), TextAt("GuidePanel/GuideText"));
        Run("click Canvas/SkipBtn");
        Assert.True(Active("AwardMgr") && !Active("GuidePanel"));

        PlayerPrefs.DeleteAll(); // no award taken today
        Relaunch();
        Wait(5);
        // The close path is checked one second after the click, while the skip path above shows
        // AwardMgr straight after its click.
        Run("click GuidePanel/CloseBtn");
        Wait(1);
        Assert.True(Active("AwardMgr"));
    }

    [Fact]
    public void DailyAward_ClaimAndAdClaimAddFlowers_SecondVisitSameDayGoesToMenu()
    {
        Run("load Award");
        // With no claim on record, the Day1 slot can be claimed. Claiming takes the count from 5
        // to 6, and three seconds later the Menu scene is up.
        Assert.Equal(StringMgr.Get("Daily_CanClaim"), TextAt("Day1/StateText"));
        Run("click ClaimBtn");
        Wait(3);
        Assert.Equal(6, GlobalData.SuperFlowerCount);
        Assert.Equal("Menu", TextAt("Canvas/Title"));

        // With the last claim moved back a day and a count of 1, Day2 becomes the claimable slot.
        SetLastAward(DateTime.Now.AddDays(-1), 1);
        Run("load Award");
        Assert.Equal(StringMgr.Get("Daily_CanClaim"), TextAt("Day2/StateText"));
        Run("click DoubleClaimBtn");
        Wait(3);
        // The ad-backed claim is expected to add 2 × 5 = 10 flowers, so 6 + 10 = 16.
        Assert.Equal(6 + 2 * 5, GlobalData.SuperFlowerCount);

        // A third visit on the same day offers nothing and goes straight on to Menu.
        Run("load Award");
        Assert.Equal("Menu", TextAt("Canvas/Title"));
    }

    [Fact]
    public void PlayLevel_StartsWithMovesAndGoals_LinkScoresRefillsMovesLadybugsSwitches()
    {
        StartGame();
        // Level 1 begins with 30 moves and red and green goals of 75. The red text starts at the
        // goal itself and the score at 0.
        Assert.Equal((30, 75, 75), (Logic.mLeftMoves, Logic.mMaxRedScore, Logic.mGreenScore));
        Assert.Equal(("30", "75", "0", "1-1"), (TextAt("UpPanel/Moves"), TextAt("RedBg/Red"), TextAt("UpPanel/Score"), TextAt("DownPanel/LevelText")));
        Assert.DoesNotContain(null, AllFlowers());

        SetBoard("0,1:R1", "1,0:R1", "1,1:R1", "1,2:R1", "6,0:R1:LadyBugFlower", "6,5:R1:SwitchFlower");
        Flower ladybug = At(6, 0);
        // The three-cell link scores 30, which comes off the red goal (75 - 30 = 45) and costs one
        // move (30 - 1 = 29). The compliment shows at once, the totals only after a second.
        Run("link 0,0 0,1 0,2");
        Assert.Equal(StringMgr.Get("Compliment1"), TextAt("AddupScore/Compliment"));
        Wait(1);
        Assert.Equal((30, 45, 29), (Logic.mScore, Logic.mRedScore, Logic.mLeftMoves));
        Assert.Equal(("30", "45", "29"), (TextAt("UpPanel/Score"), TextAt("RedBg/Red"), TextAt("UpPanel/Moves")));
        // After the refill every cell holds a flower again and the switch flower has turned blue.
        // The one ladybug flower on the board is now a different object from the one placed at
        // 6,0.
        Assert.DoesNotContain(null, AllFlowers());
        Assert.Equal(EColorType.Blue, Board.GetSwitchFlowers().Single().mColorType);
        Assert.NotSame(ladybug, Board.GetLadybugFlowers().Single());
    }

    [Fact]
    public void Undo_ThroughAdPanel_RestoresBoardScoresMovesAndBottle()
    {
        StartGame();
        // BoardText snapshots the board as a string so it can be compared after the undo.
        string before = BoardText();
        Link(FindLink());
        Wait(1);
        Assert.NotEqual(0, Logic.m_MagicBottle.CurPetals);
        // The undo goes through the UndoPanel's ad button. Half a second later the board, score,
        // moves and bottle petals are back at their start, and the four colour goals sum back to
        // 300.
        Run("click DownPanel/UndoBtn");
        Run("click UndoPanel/WatchAdBtn");
        Wait(0.5f);
        Assert.Equal(before, BoardText());
        Assert.Equal((0, 30, 0, 300), (Logic.mScore, Logic.mLeftMoves, Logic.m_MagicBottle.CurPetals, Logic.mRedScore + Logic.mBlueScore + Logic.mYellowScore + Logic.mGreenScore));
        Assert.False(Active("UndoPanel"));
    }

    [Fact]
    public void RemoveFlower_BoardFallsAndRefills_NewStateIsTheUndoBaseline()
    {
        StartGame();
        SetBoard("0,3:R1", "0,5:R1");
        Flower above = At(1, 0);
        // Removing the flower at 0,0 lets the one at 1,0 fall into its place, so the first index
        // counts up from the bottom; the board then refills with no empty cell.
        Logic.RemoveFlower(At(0, 0));
        Wait(1);
        Assert.Same(above, At(0, 0));
        Assert.DoesNotContain(null, AllFlowers());
        string afterRemove = BoardText();
        Run("link 0,3 0,4 0,5");
        Wait(1);
        // Undo after the next link returns to the board as it stood after the removal, not before
        // it, because the removal left no step of its own to undo.
        Logic.Undo();
        Assert.Equal(afterRemove, BoardText());
    }

    [Fact]
    public void PassLevel_PageReward_LeftMovesBlast_ProgressSaved_MapLit_NextLevel()
    {
        StartGame();
        SetBoard("0,1:R1");
        (Logic.mRedScore, Logic.mBlueScore, Logic.mYellowScore, Logic.mGreenScore, Logic.mLeftMoves) = (30, 0, 0, 0, 2);
        Run("link 0,0 0,1 0,2");
        Wait(1);
        // The pass page offers 1 flower, and claiming it takes the count from 5 to 6.
        Assert.Equal("1", TextAt("LevelPassPage/CountText"));
        Run("click LevelPassPage/ClaimBtn");
        Assert.Equal(6, GlobalData.SuperFlowerCount);
        // Four seconds on, the blast of the remaining move has added to the score and level 2 is
        // saved in GlobalData and as sCurLevel. On the map only the first level icon has its tower
        // effect lit.
        Wait(4);
        Assert.True(Logic.mScore > 30);
        Assert.Equal((2, 2), (GlobalData.CurLevel, PlayerPrefs.GetInt("sCurLevel")));
        Assert.True(Logic.m_LevelCanvas.m_LevelIcons[0].m_TowerEffect.activeSelf);
        Assert.False(Logic.m_LevelCanvas.m_LevelIcons[1].m_TowerEffect.activeSelf);
        // Five seconds later level 2 is running with 28 moves and the level map is hidden again.
        Wait(5);
        Assert.Equal((2, 28), (Logic.mCurLevel, Logic.mLeftMoves));
        Assert.False(Logic.m_LevelCanvas.gameObject.activeSelf);
    }

    [Fact]
    public void PassLastLevel_AdClaimGivesFiveTimes_UnlocksProverbAndLoadsTemple()
    {
        // Level 20 is the last one, and with one move left this link passes it.
        StartGame(20);
        SetBoard("0,1:R1");
        (Logic.mRedScore, Logic.mBlueScore, Logic.mYellowScore, Logic.mGreenScore, Logic.mLeftMoves) = (30, 0, 0, 0, 1);
        Run("link 0,0 0,1 0,2");
        Wait(1);
        // The reward is read from the page rather than fixed, and the ad-backed claim must add
        // five times it to the starting 5.
        int reward = int.Parse(TextAt("LevelPassPage/CountText"));
        Run("click LevelPassPage/DoubleClaimBtn");
        Wait(5);
        Assert.Equal(5 + reward * 5, GlobalData.SuperFlowerCount);
        // Passing the last level adds a proverb, sends the player back to level 1 with the saved
        // total score reset to 0, and loads the Temple scene.
        Assert.Equal((1, 1, 0), (GlobalData.ProverbCount, GlobalData.CurLevel, GlobalData.SavedTotalScore));
        Assert.Equal("Temple", TextAt("Canvas/Title"));
    }

    [Fact]
    public void OutOfMoves_AdAddsFiveMoves_RefusalLoses_LosePages_AdRevivalRestarts()
    {
        StartGame();
        // Events collects each GameLose firing, so the list's length counts how often the game was
        // lost.
        var lost = Events("GameLose");
        // Using the last move opens the AddMovePanel; its ad gives 5 moves and closes the panel.
        LinkOnLastMove();
        Run("click AddMovePanel/WatchAdBtn");
        Wait(1);
        Assert.Equal(5, Logic.mLeftMoves);
        Assert.False(Active("AddMovePanel"));

        // Refusing the second offer loses the game exactly once. Page1 then shows level 1 and a
        // progress of 1 of 20 levels, which is 0.05.
        LinkOnLastMove();
        Run("click AddMovePanel/CloseBtn");
        Assert.Single(lost);
        Assert.Equal("1", TextAt("Page1/LevelText"));
        Assert.Equal(1f / 20, Find<Slider>("Page1/LevelProgress").value, 3);
        Run("click Page1/RechallengeBtn");
        Wait(1.5f);
        // After the rechallenge, Page2 shows the score, the high score and the red figure, all 60
        // here.
        Assert.Equal(("60", "60", "60"), (TextAt("Page2/ScoreText"), TextAt("Page2/HighScoreText"), TextAt("Page2/Red")));

        GameLogic old = Logic;
        // Ad revival replaces the GameLogic with a new one, which starts again at 30 moves and no
        // score.
        Run("click Page2/WatchRevivalBtn");
        Wait(2);
        Assert.NotSame(old, Logic);
        Assert.Equal((30, 0), (Logic.mLeftMoves, Logic.mScore));
    }

    [Fact]
    public void MagicBottle_LevelStartOffersAdFill_FillsFromScore_FillButtonCoolsDown60s()
    {
        CryptoPrefs.SetBool("guide_Guide_BubbleFlower_P1", true);
        StartGame(6);
        // Level 6 opens with the bonus dialog; its ad adds one super flower for this level and no
        // petals.
        Assert.True(Active("DialogUI/BonusUI"));
        Assert.Equal((0, 0), (Logic.mAddSuperFlower, Logic.m_MagicBottle.CurPetals));
        Run("click DialogUI/WatchAdBtn");
        Assert.Equal((1, 0), (Logic.mAddSuperFlower, Logic.m_MagicBottle.CurPetals));
        // A three-cell link is set up that fills the bottle to 100 petals, and the fill adds a
        // second super flower (1 to 2).
        SetBoard("0,0:R20", "0,1:R20", "0,2:R20");
        Run("link 0,0 0,1 0,2");
        Assert.Equal((2, 100), (Logic.mAddSuperFlower, Logic.m_MagicBottle.CurPetals));
        Button fill = Find<Button>("FillEnergy/FillEnergyBtn");
        // The fill button is still disabled 59 seconds on and enabled again at 61, which brackets
        // a 60-second cooldown.
        Wait(59);
        Assert.False(fill.interactable);
        Wait(2);
        Assert.True(fill.interactable);
    }

    [Fact]
    public void SuperFlowers_CounterFollows_ChargePanel_FreeAndPaidPacks()
    {
        StartGame();
        Assert.Equal("5", TextAt("SuperFlowerCount/CountText"));
        Run("click SuperFlowerCount/AddBtn");
        Wait(1);
        // The charge panel lists a free pack of 15 and a 30-flower pack priced 0.99. Both sides
        // format the price with the current culture, so the decimal separator does not matter.
        Assert.Equal(("15", 0.99f.ToString(), "30"), (TextAt("FreePack/CountText"), TextAt("SuperFlower1/PriceText"), TextAt("SuperFlower1/CountText")));
        Run("click FreePack/WatchBtn");
        // The free pack gives 5 + 15 = 20; with purchases answered as paid, the bought pack then
        // gives 20 + 30 = 50.
        Assert.Equal("20", TextAt("SuperFlowerCount/CountText"));
        AppStorePlugin.SetAnswerPaidForTest(true);
        Run("click SuperFlower1/BuyBtn");
        Assert.Equal("50", TextAt("SuperFlowerCount/CountText"));
        Run("click ChargePanel/ReturnBtn");
        Wait(1);
        Assert.False(Active("ChargePanel"));
    }

    [Fact]
    public void Purchases_PaidAnswerAppliesEachFunction_RecommendPanel_PriceUpdate()
    {
        StartGame();
        AppStorePlugin.SetAnswerPaidForTest(true);
        // Each successful purchase fires IapSuccess with its product id, and that list is checked
        // in order at the end.
        var succeeded = Events("IapSuccess");
        var revived = Events("IAPRevivalSucc");
        IapRecommendPanel panel = Logic.m_IapRecommendPanel;
        panel.TryShow();
        Run("click RemoveAdItem/BuyBtn");
        Wait(0.5f);
        // Buying ad removal turns ads off and saves AdIsOff. Each bought item closes the recommend
        // panel, which is why TryShow is called again before the next buy.
        Assert.True(AdManager.IsAdOff && CryptoPrefs.GetBool("AdIsOff", false));
        Assert.False(panel.gameObject.activeSelf);
        panel.TryShow();
        Run("click UpgradeBottleItem/BuyBtn");
        Wait(0.5f);
        // After the upgrade the bottle is at level 2 and needs 420 petals to fill.
        Assert.Equal((2, 420), (GlobalData.MagicBottleLevel, Logic.m_MagicBottle.NeedPetals));
        Assert.False(panel.gameObject.activeSelf);
        IAPManager.BuyIAP("superflower2");
        // superflower2 takes the count from the starting 5 to 105.
        Assert.Equal(105, GlobalData.SuperFlowerCount);

        LinkOnLastMove();
        Run("click AddMovePanel/CloseBtn");
        // A price update for the revival product reaches the lose page's button text; both sides
        // format 2.99 with the current culture.
        EventMgr.FireEvent("UpdateProductPrice", "revival|" + 2.99f);
        Assert.Equal(2.99f.ToString(), TextAt("BuyRevivalBtn/PriceText"));
        GameLogic old = Logic;
        Run("click Page1/BuyRevivalBtn");
        Wait(2);
        Assert.Single(revived);
        Assert.NotSame(old, Logic);
        // Revival bought from Page1 brings a new GameLogic, like the ad revival does. The four
        // product ids arrive in purchase order.
        Assert.Equal(new object[] { "removead", "bottlelv2", "superflower2", "revival" }, succeeded);
    }

    [Fact]
    public void Ads_AdmobOrUnityAds_RewardsOnMainThread_AdOffSkipsInterstitials_EuropeObjects_WatchAdDialog()
    {
        // The Europe flag is set before Relaunch, so the consent objects start out shown; a native
        // IsInEurope|no event then hides them.
        Environment.SetEnvironmentVariable("CONSENT_IN_EUROPE", "yes");
        Relaunch();
        StartGame();
        // Reads AdManager's private mCurAwardedAdMgr by reflection to see which ad manager the
        // launch chose.
        object AdSdk() => typeof(AdManager).GetField("mCurAwardedAdMgr", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(AdManager.mInstance);
        Assert.IsType<AdmobMgr>(AdSdk());
        GameObject consent = Find<ShowOnlyForEuropeUser>("ShopAndMenuMgr").m_GameObjects[0];
        Assert.True(consent.activeSelf);
        GameObject.Find("EventMgr").SendMessage("OnNativeEvent", "IsInEurope|no");
        Assert.False(consent.activeSelf);

        // the reload after each ad fails once: the video is requested again, the close callback
        // does not run twice, and the failed interstitial gives way to a new load at the next show
        int rewarded = 0, closed = 0;
        MobileAds.FailNextLoadsForTest(1);
        AdManager.ShowAwardedAd(() => rewarded++, null);
        Assert.True(AdManager.IsAwardedAdValid());
        MobileAds.FailNextLoadsForTest(1);
        AdManager.ShowInterstitial(() => closed++, "");
        // Neither callback runs inside its show call; both run on the next frame, after Wait(0).
        Assert.Equal((0, 0), (rewarded, closed));
        Wait(0);
        Assert.Equal((1, 1), (rewarded, closed));
        AdManager.ShowInterstitial(() => closed++, "");
        AdManager.ShowInterstitial(() => closed++, "");
        Wait(0);
        // Three close callbacks have now run, while the log records only two interstitials
        // actually shown.
        Assert.Equal((3, 2), (closed, Regex.Matches(mLog.ToString(), "InterstitialAd shown").Count));
        AdManager.SetAdOff();
        // With ads off the interstitial is skipped and its callback runs at once, without waiting
        // a frame, so closed goes from 3 to 4.
        AdManager.ShowInterstitial(() => closed++, "");
        Assert.Equal(4, closed);

        var filled = Events("AdFillBottle");
        // The fill button only opens the bonus dialog; the dialog's ad is what fires AdFillBottle,
        // once, and closes the dialog.
        Run("click FillEnergy/FillEnergyBtn");
        Assert.True(Active("DialogUI/BonusUI") && !Active("DialogUI/ContinueUI") && filled.Count == 0);
        Run("click DialogUI/WatchAdBtn");
        Assert.True(filled.Count == 1 && !Active("DialogUI"));

        // The TapTap channel launches with UnityAdMgr and a pass-level ad interval of 2. Its
        // rewarded ad also pays out on the next frame, taking rewarded from 1 to 2.
        VersionInfo.mCurChannel = GlobalDefine.EChannel.TapTap;
        Relaunch();
        Assert.IsType<UnityAdMgr>(AdSdk());
        Assert.Equal(2, GlobalData.sPassLevelAdInterval);
        AdManager.ShowAwardedAd(() => rewarded++, null);
        Wait(0);
        Assert.Equal(2, rewarded);
    }

    [Fact]
    public void Achievements_SavedUnreadAndTipped_PageListsUnreadFirst_CloseMarksRead()
    {
        var unreadChanged = Events("AchievementUnreadStateChagned");
        // Activating an achievement saves both its achieved and unread flags and pops the tip
        // panel with the achievement's title.
        AchievementMgr.ActiveAchievement("Undo");
        string title = AchievementMgr.GetAchievement("Undo").GetTitle();
        Assert.True(CryptoPrefs.GetBool("achv_Undo", false) && CryptoPrefs.GetBool("achv_unrd_Undo", false));
        Assert.Equal((StringMgr.Get("GetAchievementTitle"), title), (TextAt("TipPanel/Title"), TextAt("TipPanel/Content")));

        AchievementMgr.ShowAchievementPage();
        Wait(1);
        // The page counts 1 achieved out of every achievement in the static data. The first item
        // found is the unread one, with its red dot.
        Assert.Equal("1 / " + StaticDataMgr.mInstance.mAchievementDataMap.Count, TextAt("AchievementPage/Count"));
        Assert.Equal(title, TextAt("AchievementItem/Title"));
        Assert.True(Active("AchievementItem/RedDot"));
        Run("click AchievementPage/CloseBtn");
        Wait(1);
        Assert.False(Active("AchievementPage") || AchievementMgr.HasUnreadItems || CryptoPrefs.GetBool("achv_unrd_Undo", true));
        // Closing the page clears the unread flag. The unread-state event fires true on activation
        // and false on close, in that order.
        Assert.Equal(new object[] { true, false }, unreadChanged);
    }

    [Fact]
    public void Garden_UnlockByProgress_WaterLevelsUp_Browse_PayUnlock_Charge_Screenshot_Return()
    {
        GlobalData.CurLevel = 7;
        SceneLoader.LoadScene("Garden", "Game");
        Wait(0.5f);
        // At level 7, plants 1 and 2 are unlocked and plant 3 is still locked.
        Assert.Equal(new[] { false, false, true }, new ushort[] { 1, 2, 3 }.Select(FlowerPlant.PlantData.IsPlantLocked));
        Run("click Canvas/WaterBtn");
        Run("click Canvas/WaterBtn");
        // Each watering costs one super flower (5 - 2 = 3), and the two fill level 1's 2/2. A
        // second later the plant is at level 2 with 0/3.
        Assert.Equal((3, "2/2"), (GlobalData.SuperFlowerCount, TextAt("WaterProgress/ProgressText")));
        Wait(1);
        Assert.Equal(("2", "0/3"), (TextAt("WaterProgress/LevelText"), TextAt("WaterProgress/ProgressText")));

        FlowerListScroller scroller = Find<FlowerListScroller>("FlowerListRoot");
        Run("click Canvas/RightBtn");
        Assert.Equal(1, scroller.CurIndex);
        Run("click Canvas/LeftBtn");
        Assert.Equal(0, scroller.CurIndex);
        // Dragging 400 pixels to the left moves on to the next plant, just as RightBtn does.
        Run("drag 600,640 200,640");
        Assert.Equal(1, scroller.CurIndex);

        Run("click Canvas/RightBtn");
        // Plant 3 costs 20, and adding 17 to the 3 left makes exactly 20, so paying leaves 0.
        Assert.Equal("x 20", TextAt("UnlockInfo/PriceText"));
        GlobalData.AddSuperFlower(17, false);
        Run("click UnlockInfo/PayUnlockBtn");
        Assert.Equal((0, false), (GlobalData.SuperFlowerCount, FlowerPlant.PlantData.IsPlantLocked(3)));
        Run("click Canvas/WaterBtn");
        // With no flowers left, watering opens the ChargePanel instead.
        Assert.True(Active("ChargePanel"));

        // TipPanel is closed as many times as it stays active, so the screenshot tip is the one
        // checked below.
        while (Active("TipPanel"))
            Run("click TipPanel/CloseBtn");
        Run("click Canvas/ScreenshotBtn");
        Wait(0.5f);
        // The screenshot is written as the only PNG in the data directory and is announced in a
        // tip.
        Assert.Single(Directory.GetFiles(mDataDir, "*.png"));
        Assert.Equal(StringMgr.Get("Screenshot_Tip_Title"), TextAt("TipPanel/Title"));
        Run("click Canvas/ReturnBtn");
        // Returning from the garden brings the Game scene's GameLogic back.
        Assert.True(Active("GameLogic"));
    }

    [Fact]
    public void Pots_ListWithCounts_UseSwapsCounts_TryCancelRestores_TryOkBuys()
    {
        GlobalData.CurLevel = 4;
        PlayerPrefs.SetInt("PotCount2", 1);
        // Pot3's prefab is registered as a bare tree with a Pot3Mark child, so the test can tell
        // by path when pot 3's model is on the plant.
        GameObject markedPot3 = new GameObject("Pot3");
        foreach (string child in new[] { "BottomPos", "FlowerPos", "Pot3Mark" })
            new GameObject(child).transform.parent = markedPot3.transform;
        Resources.RegisterPrefab("Pots/Pot3", markedPot3);
        Run("load Garden");
        FlowerPlant plant = GardenMgr.GetCurPlant();
        Run("click Canvas/PotBtn");
        Wait(1);
        Assert.Equal(("10", StringMgr.Get("PotName_1") + StringMgr.Get("CurrentPot")), (TextAt("PotList_Pot1/CountText"), TextAt("PotList_Pot1/Title")));
        // Pot 1 is the current pot with 10 in stock, so its Use button is off.
        Assert.False(Find<Button>("PotList_Pot1/UseBtn").interactable);
        // Using pot 2 swaps the counts: pot 2 goes from 1 to 0 and pot 1 comes back, 10 to 11.
        Run("click PotList_Pot2/UseBtn");
        Assert.Equal((2, 0, 11), (plant.Data.mPotID, PotMgr.GetPot(2).Data.Count, PotMgr.GetPot(1).Data.Count));
        Wait(1.5f);

        Run("click Canvas/PotBtn");
        Wait(1);
        Run("click PotList_Pot3/TryBtn");
        Assert.True(plant.mTryingPot);
        // Trying pot 3 shows its price of 20 without changing the saved pot; cancelling ends the
        // trial with pot 2 still saved.
        Assert.Equal("20", TextAt("TryPotUI/PriceText"));
        Wait(1.5f);
        Run("click TryPotUI/CancelBtn");
        Assert.False(plant.mTryingPot || Active("TryPotUI"));
        Assert.Equal(2, plant.Data.mPotID);

        Run("click Canvas/PotBtn");
        Wait(1);
        Run("click PotList_Pot3/TryBtn");
        Wait(1.5f);
        // 5 + 15 = 20 flowers pay exactly for pot 3. Confirming saves it, returns pot 2 to stock
        // (0 to 1) and leaves 0 flowers.
        GlobalData.AddSuperFlower(15, false);
        Run("click TryPotUI/OKBtn");
        Assert.Equal((3, 1, 0), (plant.Data.mPotID, PotMgr.GetPot(2).Data.Count, GlobalData.SuperFlowerCount));

        // confirming the saved pot while another is on trial shows the saved one again
        plant.TryUsePot(2);
        plant.ChangePot(3);
        Wait(0);
        Assert.True(Active(plant.name + "/Pot/Pot3Mark"));
    }

    [Fact]
    public void Pause_MenuStopsGameTime_ReturnResumes()
    {
        StartGame();
        Run("click DownPanel/PauseBtn");
        Assert.True(Active("MenuPanel"));
        Assert.True(Active("PauseBtn/Effect"));
        // While paused, a link changes neither score nor moves, and game time stands still across
        // a one-second wait.
        Link(FindLink());
        Assert.Equal((0, 30), (Logic.mScore, Logic.mLeftMoves));
        float time = Time.time;
        Wait(1);
        Assert.Equal(time, Time.time);
        Run("click MenuPanel/ReturnBtn");
        Assert.False(Active("MenuPanel"));
        // Returning from the menu resumes normal speed, with timeScale back at 1.
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void SmallParts_ItemIcon_ColourTip_AchievementButton_LevelNumbers_GirlTurnWalkStand()
    {
        StartGame();
        Button fill = Find<Button>("FillEnergy/FillEnergyBtn");
        fill.interactable = false;
        // SetAvailable(true) re-enables the button and spawns an ItemButtonEnable clone.
        fill.GetComponent<ItemIcon>().SetAvailable(true);
        Assert.True(fill.interactable && Active("ItemButtonEnable(Clone)"));

        Run("click UpPanel/ColorScoreBtn");
        Assert.True(Active("UpPanel/ColorScoreTip"));
        // The colour tip hides itself within 3 seconds.
        Wait(3);
        Assert.False(Active("UpPanel/ColorScoreTip"));
        Run("click UpPanel/AchievementBtn");
        Assert.True(Active("AchievementPage"));

        GameCanvasOfLevel map = Logic.m_LevelCanvas;
        map.gameObject.SetActive(true);
        // The last of the 20 level icons, index 19, is labelled 1-20.
        Assert.Equal("1-20", map.m_LevelIcons[19].m_LevelNumber.text);
        GirlController girl = map.m_Girl;
        bool arrived = false;
        // Walking one unit left first shows the turn animation in place of the girl's root. On
        // arrival the callback has run, she stands, and x is -3.8, so she started at -2.8.
        girl.WalkToPos(new[] { girl.transform.position + new Vector3(-1, 0, 0) }, () => arrived = true);
        Wait(0.1f);
        Assert.True(girl.IsFacingLeft() && girl.m_GirlTurnAnim.gameObject.activeSelf && !girl.m_GirlRoot.activeSelf);
        Wait(2);
        Assert.True(arrived && girl.m_GirlRoot.activeSelf && !girl.m_GirlTurnAnim.gameObject.activeSelf);
        Assert.True(girl.m_GirlAnimator.GetCurrentAnimatorStateInfo(0).IsName("stand"));
        Assert.Equal(-3.8f, girl.transform.position.x, 3);
    }
}
