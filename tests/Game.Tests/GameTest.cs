using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is global state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Per test: a fresh save folder, a reset engine and a launch as the program does it (Start, then
/// Intro); the test then types commands like a user.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string mDataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    readonly TextWriter mStdout = Console.Out;
    protected readonly StringWriter mLog = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(mLog);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", mDataDir);
        Relaunch();
    }

    public void Dispose()
    {
        Engine.Reset();
        VersionInfo.mCurChannel = GlobalDefine.EChannel.GooglePlay;
        AppStorePlugin.SetAnswerPaidForTest(false);
        GoogleMobileAds.Api.MobileAds.FailNextLoadsForTest(0);
        Environment.SetEnvironmentVariable("CONSENT_IN_EUROPE", null);
        AdmobMgr.mIsInEurope = false;
        Garden.GardenMgr.mNeedShowGuide = false;
        if (Directory.Exists(mDataDir))
            Directory.Delete(mDataDir, true);
        Console.SetOut(mStdout);
        // The engine logs an exception thrown by a script and goes on; here it fails the test.
        Assert.DoesNotContain("Exception", mLog.ToString());
    }

    protected static void Relaunch()
    {
        Engine.Reset();
        Program.Launch();
    }

    protected static void Run(string command) { Program.Run(command); }

    protected static void Wait(float seconds) { Program.Run("wait " + seconds.ToString(CultureInfo.InvariantCulture)); }

    // active objects only, by name or path end ("UpPanel/Moves")
    protected static T Find<T>(string path) where T : Component { return GameObject.Find(path)?.GetComponent<T>(); }

    protected static bool Active(string path) { return GameObject.Find(path) != null; }

    protected static string TextAt(string path) { return Find<Text>(path).text; }

    protected static GameLogic Logic { get { return GameLogic.mInstance; } }

    protected static Board Board { get { return Logic.m_Board; } }

    protected static Flower At(int row, int col) { return Board.FlowerList[row][col]; }

    protected static IEnumerable<Flower> AllFlowers() { return Board.FlowerList.SelectMany(row => row); }

    protected static string BoardText()
    {
        return string.Join(" ", AllFlowers().Select(f => f == null ? "-" : f.mColorType + "" + f.mNumber + f.mMainType));
    }

    // Every param of the named event, as it fires.
    protected static List<object> Events(string name)
    {
        var list = new List<object>();
        EventMgr.AddEventHandler(name, list.Add);
        return list;
    }

    protected static void StartGame(int level = 1)
    {
        GlobalData.CurLevel = (ushort)level;
        Run("load Game");
        Wait(1);
    }

    /// <summary>
    /// The four colours in a 2x2 tiling leave no link; each "row,col:ColourNumber[:Type]" cell,
    /// e.g. "0,1:R2:Stone", overrides one flower.
    /// </summary>
    protected static void SetBoard(params string[] cells)
    {
        var grid = new List<List<GameStateSnapshot.FlowerSnapshot>>();
        for (int r = 0; r < Board.BoardStage; r++)
            grid.Add(Enumerable.Range(0, 6).Select(c => new GameStateSnapshot.FlowerSnapshot { mColorType = (EColorType)(c % 2 + r % 2 * 2) }).ToList());
        foreach (string cell in cells)
        {
            string[] p = cell.Split(',', ':');
            GameStateSnapshot.FlowerSnapshot f = grid[int.Parse(p[0])][int.Parse(p[1])];
            f.mColorType = Enum.GetValues<EColorType>().First(e => e.ToString()[0] == p[2][0]);
            f.mNumber = int.Parse(p[2].Substring(1));
            if (p.Length > 3)
                f.mMainType = Enum.Parse<EFlowerType>(p[3]);
        }
        Board.LoadFromSnapshot(grid);
    }

    // A link of three on the live board: a linkable flower between two linkable neighbours of its colour.
    protected static Flower[] FindLink()
    {
        var linkable = AllFlowers().Where(f => f != null && (f.mMainType == EFlowerType.Normal || f.mMainType == EFlowerType.SwitchFlower)).ToList();
        foreach (Flower f in linkable)
        {
            var near = linkable.Where(o => o != f && o.mColorType == f.mColorType && Math.Abs(o.mRow - f.mRow) <= 1 && Math.Abs(o.mCol - f.mCol) <= 1).ToList();
            if (near.Count >= 2)
                return new[] { near[0], f, near[1] };
        }
        return null;
    }

    protected static void Link(Flower[] flowers)
    {
        Run("link " + string.Join(" ", flowers.Select(f => f.mRow + "," + f.mCol)));
    }

    // A red link of three that spends the last move.
    protected static void LinkOnLastMove()
    {
        Logic.mLeftMoves = 1;
        SetBoard("0,1:R1");
        Run("link 0,0 0,1 0,2");
        Wait(1);
    }

    protected static void SetLastAward(DateTime day, int dayNumber)
    {
        CryptoPrefs.SetInt("LastAward_Year", day.Year);
        CryptoPrefs.SetInt("LastAward_Month", day.Month);
        CryptoPrefs.SetInt("LastAward_Day", day.Day);
        CryptoPrefs.SetInt("LastAwardDayNumber", dayNumber);
    }
}
