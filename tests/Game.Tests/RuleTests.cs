/*
 * Tests the game's rules through the GameTest helpers: StartGame and SetBoard build a level, Run
 * sends clicks, links and loads, and Wait lets panels and coroutines finish before state is read.
 * Events(name) returns a list that fills with each payload that event fires, so tests check both
 * the count and the content. Some tests set fields on Logic or reach a private method by
 * reflection to feed chosen inputs. Tests then check the in-memory fields, and where saving
 * matters they also check the PlayerPrefs keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using StaticData;
using Garden;
using Xunit;

/// <summary>
/// The rules the jobs rest on.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void FillColoredScores_TrimsGoalsEndingIn1To4_PointsGoToAColourEndingIn5Plus()
    {
        StartGame();
        // The method is private, so a rename makes GetMethod return null and the Invoke below
        // throw.
        MethodInfo fill = typeof(GameLogic).GetMethod("FillColoredScores", BindingFlags.NonPublic | BindingFlags.Instance);
        (int, int, int, int) Goals(float red, float blue, float yellow, float green, int total, float difficulty)
        {
            var level = new StaticData.Data.LevelData { mTotalScore = total, mRedScorePercent = red, mBlueScorePercent = blue, mYellowScorePercent = yellow, mGreenScorePercent = green };
            fill.Invoke(Logic, new object[] { level, difficulty });
            // The fill sets each current goal and its max together, so the two pairs must match
            // after every call.
            Assert.Equal((Logic.mRedScore, Logic.mBlueScore), (Logic.mMaxRedScore, Logic.mMaxBlueScore));
            return (Logic.mRedScore, Logic.mBlueScore, Logic.mYellowScore, Logic.mGreenScore);
        }
        // the comment's example; then: blue ending in 5 takes points, yellow (10 or less) stays, and
        // green's last point is dropped once no colour ends in 5 or more
        Assert.Equal((120, 89, 0, 0), Goals(123, 86, 0, 0, 1, 1));
        // Red 123 drops 3 to 120, green 53 drops 3 to 50, and blue 85 gains 5 to 90. Yellow 4 is
        // unchanged, so one of the six freed points is lost.
        Assert.Equal((120, 90, 4, 50), Goals(123, 85, 4, 53, 1, 1));
        // A quarter share of 300 with difficulty 2 is expected to give 150 per colour, so the
        // difficulty argument scales the goal.
        Assert.Equal((150, 150, 150, 150), Goals(0.25f, 0.25f, 0.25f, 0.25f, 300, 2));
    }

    [Fact]
    public void RandFlowerType_BandsStartAt01_StoneCapShiftsLaterBands_LadybugCap_UnlockLevels()
    {
        StartGame();
        // the types 300 draws give; each expected one has a chance of 0.1 or more a draw
        EFlowerType[] Draw(float stone, float bubble, int ladybugs)
        {
            // RandFlowerType reads its chances from mCurLevelData, so the test swaps in a fresh
            // level before each batch of draws.
            Logic.mCurLevelData = new StaticData.Data.LevelData { mStoneProbability = stone, mBubbleFlowerProbability = bubble, mLadyBugCount = ladybugs };
            // Distinct and sorted, so only which types appear is checked, not how often.
            return Enumerable.Range(0, 300).Select(i => Logic.RandFlowerType()).Distinct().OrderBy(t => t).ToArray();
        }
        const EFlowerType N = EFlowerType.Normal;
        // At level 20 every special type is unlocked.
        Logic.mCurLevel = 20;
        // The board starts with no special flowers, so no cap is reached yet.
        SetBoard();
        Assert.Equal(new[] { N }, Draw(0, 0, 0));
        Assert.Equal(new[] { N, EFlowerType.Stone }, Draw(1, 0, 0));
        Assert.Equal(new[] { N, EFlowerType.Stone, EFlowerType.BubbleFlower }, Draw(0.5f, 0.5f, 0));
        Assert.Equal(new[] { N, EFlowerType.LadyBugFlower }, Draw(0, 0, 1));

        // Four stones and one ladybug are already on the board. This reaches the stone cap and the
        // ladybug count of 1, so neither is drawn below, yet bubbles still come up with stone
        // chance 1.
        SetBoard("0,0:R1:Stone", "0,2:R1:Stone", "0,4:R1:Stone", "2,0:R1:Stone", "4,0:R1:LadyBugFlower");
        Assert.Equal(new[] { N, EFlowerType.BubbleFlower }, Draw(1, 1, 0));
        Assert.Equal(new[] { N }, Draw(0, 0, 1));

        // At level 2, even chance 1 for every special type yields only normal flowers.
        Logic.mCurLevel = 2;
        SetBoard();
        Assert.Equal(new[] { N }, Draw(1, 1, 1));
    }

    [Fact]
    public void OutOfMoves_FourAdOffers_ThenStraightLoss_RechallengeReloadsTheLevel()
    {
        StartGame();
        var lost = Events("GameLose");
        for (int i = 0; i < 4; i++)
        {
            // Each time moves run out, the add-move panel is shown and the ad button is taken.
            LinkOnLastMove();
            Run("click AddMovePanel/WatchAdBtn");
            Wait(1);
        }
        // After the fourth accepted offer, 5 moves are left.
        Assert.Equal(5, Logic.mLeftMoves);
        Assert.Empty(lost);
        LinkOnLastMove();
        // A fifth run-out shows no offer and goes straight to GameLose.
        Assert.False(Active("AddMovePanel"));
        Assert.Single(lost);

        // Rechallenge takes two pages, and the waits let each page appear before it is clicked.
        Run("click Page1/RechallengeBtn");
        Wait(1.5f);
        GameLogic old = Logic;
        Run("click Page2/RechallengeBtn");
        Wait(2);
        // A new GameLogic instance with a full 30 moves shows that the level was reloaded, not
        // reset in place.
        Assert.NotSame(old, Logic);
        Assert.Equal(30, Logic.mLeftMoves);
    }

    [Fact]
    public void Undo_NeedsTwoSnapshots_AndGoesBackOneStepOnly()
    {
        StartGame();
        string start = BoardText();
        // With only the starting snapshot, Undo and the button both do nothing and no undo panel
        // opens.
        Logic.Undo();
        Find<GameDownPanel>("DownPanel").OnUndoButton();
        Assert.False(Active("UndoPanel") || Find<UnityEngine.UI.Button>("DownPanel/UndoBtn").interactable);
        Assert.Equal((start, 30), (BoardText(), Logic.mLeftMoves));

        // One link adds the second snapshot that CanUndo needs.
        Link(FindLink());
        Wait(1);
        Assert.True(Logic.CanUndo);
        // Undo returns only to the start, and nothing is left to undo after it.
        Logic.Undo();
        Assert.Equal(start, BoardText());
        Assert.False(Logic.CanUndo || Find<UnityEngine.UI.Button>("DownPanel/UndoBtn").interactable);
    }

    [Fact]
    public void GlobalData_LevelNumbersConvertBothWays_PassedLevelsCapAtTheLastLevel()
    {
        (int, int) Split(int number)
        {
            GlobalData.ConvertLevelNumber(number, out int main, out int sub);
            return (main, sub);
        }
        // (main, sub) maps to (main-1)*20+sub, so 3,5 gives 45. A main of 0, a sub of 0 or a sub
        // over 20 gives 0.
        Assert.Equal((45, 20, 0, 0, 0), (GlobalData.ConvertLevelNumber(3, 5), GlobalData.ConvertLevelNumber(1, 20), GlobalData.ConvertLevelNumber(0, 5), GlobalData.ConvertLevelNumber(2, 21), GlobalData.ConvertLevelNumber(2, 0)));
        // Split reverses this: 40 is (2,20), and 0 is clamped to (1,1).
        Assert.Equal(((2, 20), (3, 5), (1, 1)), (Split(40), Split(45), Split(0)));

        GlobalData.CurLevel = 19;
        // Passing the current level moves CurLevel forward and stores the highest level and every
        // score.
        GlobalData.OnLevelPassed(19, 500, 1, 2, 3, 4);
        Assert.Equal((20, 19, 500), (GlobalData.CurLevel, GlobalData.HighestLevel, GlobalData.SavedTotalScore));
        Assert.Equal((1, 2, 3, 4), (GlobalData.SavedScoreRed, GlobalData.SavedScoreBlue, GlobalData.SavedScoreYellow, GlobalData.SavedScoreGreen));
        GlobalData.OnLevelPassed(20, 600, 0, 0, 0, 0);
        GlobalData.OnLevelPassed(21, 700, 0, 0, 0, 0);
        // Passing 21 does not go past level 20, and replaying 5 lowers nothing, though the total
        // score is still overwritten with 800.
        GlobalData.OnLevelPassed(5, 800, 0, 0, 0, 0);
        Assert.Equal((20, 20), (GlobalData.CurLevel, GlobalData.HighestLevel));
        Assert.Equal((20, 20, 800), (PlayerPrefs.GetInt("sCurLevel"), PlayerPrefs.GetInt("sHighestLevel"), PlayerPrefs.GetInt("sSavedTotalScore")));
    }

    [Fact]
    public void SetBottleLevel_OnlyRises_WithinTheTable()
    {
        var changed = Events("BottleLevelChanged");
        GlobalData.SetBottleLevel(3);
        // 2 is below the current level and 6 is outside the table, so both are ignored and only
        // the first call fires the event.
        GlobalData.SetBottleLevel(2);
        GlobalData.SetBottleLevel(6);
        Assert.Equal(3, GlobalData.MagicBottleLevel);
        Assert.Single(changed);
        GlobalData.SetBottleLevel(5);
        Assert.Equal(5, GlobalData.MagicBottleLevel);
    }

    [Fact]
    public void SpendSuperFlower_RefusesMoreThanThereIs()
    {
        var changed = Events("SuperFlowerCountChanged");
        // The count starts at 5. Asking for 6 changes nothing and fires nothing, while spending
        // exactly 5 leaves 0.
        Assert.False(GlobalData.SpendSuperFlower(6));
        Assert.Equal(5, GlobalData.SuperFlowerCount);
        Assert.Empty(changed);
        Assert.True(GlobalData.SpendSuperFlower(5));
        Assert.Equal(0, GlobalData.SuperFlowerCount);
        Assert.Single(changed);
    }

    [Fact]
    public void DailyAward_StreakGoesOnAfterOneDay_RestartsAfterTwoOrMore_WrapsAfterSeven()
    {
        string[] States()
        {
            return Enumerable.Range(1, 4).Select(day => TextAt("Day" + day + "/StateText")).ToArray();
        }
        string claimed = StringMgr.Get("Daily_Claimed"), claim = StringMgr.Get("Daily_CanClaim"), waiting = StringMgr.Get("Daily_Waiting");
        // With the last claim yesterday on day 2, days 1 and 2 show claimed and day 3 can be
        // claimed.
        SetLastAward(DateTime.Now.AddDays(-1), 2);
        // Loading the scene again makes it reread the saved claim.
        Run("load Award");
        Assert.Equal(new[] { claimed, claimed, claim, waiting }, States());
        // A gap of two days restarts the streak at day 1.
        SetLastAward(DateTime.Now.AddDays(-2), 2);
        Run("load Award");
        Assert.Equal(new[] { claim, waiting, waiting, waiting }, States());
        // Claiming day 7 yesterday wraps the streak back to day 1.
        SetLastAward(DateTime.Now.AddDays(-1), 7);
        Run("load Award");
        Assert.Equal(new[] { claim, waiting, waiting, waiting }, States());
    }

    [Fact]
    public void PlantData_WaterUpToTheLevelsNeed_UpgradeCarriesTheRestOver_StopsAtMaxLevel()
    {
        var levelUps = Events("PlantLevelChanged");
        var plant = new FlowerPlant.PlantData();
        plant.Load(1);
        // A freshly loaded plant is locked and cannot be watered.
        Assert.False(plant.CanWater);
        plant.mLocked = false;
        // Level 1 takes two waterings, and a third is refused.
        Assert.True(plant.Water() && plant.Water());
        Assert.False(plant.Water() || plant.CanWater);
        Assert.True(plant.CheckUpgrade());
        // Upgrading from level 1 uses up both waterings, leaving 0.
        Assert.Equal((2, 0), (plant.mLevel, plant.mWaterCount));
        plant.mWaterCount = 5;
        // At level 2 the plant needs 3 waterings, so 5 upgrades it to level 3 with 2 carried over.
        // That is not enough for another upgrade.
        Assert.True(plant.CheckUpgrade());
        Assert.False(plant.CheckUpgrade());
        Assert.Equal((3, 2, 2), (plant.mLevel, plant.mWaterCount, levelUps.Count));
        Assert.Equal((3, 2), (PlayerPrefs.GetInt("PlantLevel1"), PlayerPrefs.GetInt("PlantWaterCount1")));

        plant.mLevel = FlowerPlant.PlantData.MaxLevel;
        plant.mWaterCount = 100;
        // At max level, watering, upgrading and CanWater all refuse, whatever water is stored.
        Assert.False(plant.Water() || plant.CheckUpgrade() || plant.CanWater);
        Assert.Equal(FlowerPlant.PlantData.MaxLevel, plant.mLevel);
    }

    [Fact]
    public void PotData_Pot1StartsAtTen_UseOneRefusesAtZero_CountsAreSaved()
    {
        PotData pot1 = new PotData(), pot2 = new PotData();
        Assert.True(pot1.Load(1) && pot2.Load(2));
        // Load returns false for an id the table does not have.
        Assert.False(new PotData().Load(99));
        Assert.Equal((10, 0), (pot1.Count, pot2.Count));
        // UseOne refuses at zero. Each change is saved at once under PotCount plus the pot's id.
        Assert.False(pot2.UseOne());
        Assert.True(pot1.UseOne());
        pot2.AddOne();
        Assert.Equal((9, 1), (pot1.Count, pot2.Count));
        Assert.Equal((9, 1), (PlayerPrefs.GetInt("PotCount1"), PlayerPrefs.GetInt("PotCount2")));
    }

    [Fact]
    public void Combo_ScoresSumOfNumbersTimesTen_TouchingSameColourGrows_BubblesPop()
    {
        StartGame();
        SetBoard("0,1:R2", "0,2:R3", "1,0:R1", "1,1:R1:Stone", "1,2:R1:BubbleFlower", "1,3:R1:LadyBugFlower", "0,3:B4");
        Flower[] near = { At(1, 0), At(1, 1), At(1, 2), At(1, 3), At(0, 3), At(2, 0) };
        // Cell 0,0 holds a red 1, so the link scores (1+2+3)*10 = 60, uses one move and adds 60
        // petals.
        Run("link 0,0 0,1 0,2");
        Assert.Equal((60, 15, 29, 60), (Logic.mScore, Logic.mRedScore, Logic.mLeftMoves, Logic.m_MagicBottle.CurPetals));
        // The red 1 touching the link grows to 2, and the stone and ladybug stay at 1. The blue 4
        // and the cell at 2,0 are unchanged.
        Assert.Equal(new[] { 2, 1, 1, 1, 4, 1 }, near.Select(f => f.mNumber));
        // The touched bubble pops to Normal, while the stone keeps its type.
        Assert.Equal((EFlowerType.Stone, EFlowerType.Normal), (near[1].mMainType, near[2].mMainType));
    }

    [Fact]
    public void Link_SkipsStonesBubblesAndLadybugs_TakesSwitchFlowers()
    {
        StartGame();
        var cells = new List<string>();
        foreach (var (row, type) in new[] { (0, "Stone"), (2, "BubbleFlower"), (4, "LadyBugFlower"), (6, "SwitchFlower") })
            cells.AddRange(Enumerable.Range(0, 3).Select(col => row + "," + col + ":R1:" + type));
        SetBoard(cells.ToArray());
        Run("link 0,0 0,1 0,2");
        Run("link 2,0 2,1 2,2");
        Run("link 4,0 4,1 4,2");
        // Stone, bubble and ladybug rows are refused, so no score is added and no move is used.
        Assert.Equal((0, 30), (Logic.mScore, Logic.mLeftMoves));
        Run("link 6,0 6,1 6,2");
        // Three switch flowers of 1 score 30 and use one move.
        Assert.Equal((30, 29), (Logic.mScore, Logic.mLeftMoves));
    }

    [Fact]
    public void CheckDead_RecoloursNormalFlowersUntilALinkExists_LeavesOtherTypesAndLiveBoards()
    {
        StartGame();
        SetBoard("0,0:R1:Stone", "0,1:R1:Stone", "0,2:R1:Stone");
        Assert.Null(FindLink());
        // With no link on the board, CheckDead recolours normal flowers until one exists, and the
        // stones keep their type and red colour.
        Board.CheckDead();
        Assert.NotNull(FindLink());
        Assert.All(Board.FlowerList[0].Take(3), f => Assert.Equal((EFlowerType.Stone, EColorType.Red), (f.mMainType, f.mColorType)));

        SetBoard("0,1:R1");
        string live = BoardText();
        // A board that already has a link is left exactly as it was.
        Board.CheckDead();
        Assert.Equal(live, BoardText());
    }

    [Fact]
    public void Purchase_AnsweredUnpaid_FiresIapFailed_HidesMask_AddsNothing()
    {
        StartGame();
        var failed = Events("IapFailed");
        var succeeded = Events("IapSuccess");
        Run("click DownPanel/PauseBtn");
        // The remove-ads button starts its own purchase, which fails first and appears first in
        // the payload list.
        Run("click MenuPanel/RemoveAdBtn");
        IAPManager.BuyIAP("superflower1");
        Assert.Equal(new object[] { "removead", "superflower1" }, failed);
        Assert.Empty(succeeded);
        // A failed purchase hides the mask and grants nothing: ads stay on and the super flower
        // count stays at 5.
        Assert.False(Active("IAPManager/BlackMask") || AdManager.IsAdOff);
        Assert.Equal(5, GlobalData.SuperFlowerCount);
    }
}
