/*
 * Runs one level of a flower-combo board game: it loads the level's data, sets four per-color
 * score targets and a move budget, and reacts to each combo that the Board reports through the two
 * callbacks registered in Start. The add-score callback counts a combo down against its color's
 * target, adds it to the running totals and spends a move. The fall callback then chooses between
 * passing the level (all four targets at zero), offering extra moves or losing (no moves left),
 * and a normal refill. A History of snapshots, pushed each time a refill finishes, backs Undo. On
 * a pass, leftover moves are turned into row blasts, and then either the next level starts with
 * the totals carried over or the run ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using StaticData;
using StaticData.Data;

/// <summary>
/// Awake stores the instance in the static mInstance, which the static score getters and several
/// delayed delegates read instead of this.
/// </summary>
public class GameLogic : LogicStateMachine
{
    /// <summary>
    /// Assigned in Awake; GetColoredScore and GetMaxColoredScore dereference it directly, so they
    /// need a GameLogic to have woken first.
    /// </summary>
    public static GameLogic mInstance = null;

    public Board m_Board;

    //System Params
    [HideInInspector]
    public ushort mCurLevel = 1;

    [HideInInspector]
    public StaticData.Data.LevelData mCurLevelData;

    [HideInInspector]
    public int mScore;
    /// <summary>
    /// Reset to 0 at every level start and passed to the level-pass page.
    /// </summary>
    [HideInInspector]
    public int mAddSuperFlower;
    /// <summary>
    /// Running per-color totals passed in by StartGameFromLevel and saved through GlobalData on a
    /// pass; unlike the remaining targets they carry over between levels and are not restored by
    /// Undo.
    /// </summary>
    [HideInInspector]
    public int mRedAddupScore;
    [HideInInspector]
    public int mBlueAddupScore;
    [HideInInspector]
    public int mGreenAddupScore;
    [HideInInspector]
    public int mYellowAddupScore;

    /// <summary>
    /// Remaining per-color target for this level; combos count it down, floored at 0, and the level
    /// passes once all four are 0.
    /// </summary>
    [HideInInspector]
    public int mRedScore;
    /// <summary>
    /// Per-color target as it stood right after FillColoredScores rounded it; it stays fixed while
    /// the remaining value counts down.
    /// </summary>
    [HideInInspector]
    public int mMaxRedScore;
    [HideInInspector]
    public int mBlueScore;
    [HideInInspector]
    public int mMaxBlueScore;
    [HideInInspector]
    public int mYellowScore;
    [HideInInspector]
    public int mMaxYellowScore;
    [HideInInspector]
    public int mGreenScore;
    [HideInInspector]
    public int mMaxGreenScore;

    [HideInInspector]
    public int mLeftMoves;
    /// <summary>
    /// Moves spent this level; it picks the pass-in-N-moves achievement and is restored by Undo.
    /// </summary>
    [HideInInspector]
    public int mUsedMoves;

    //Level Board
    public GameObject m_LevelBoard;
    public UnityEngine.UI.Text m_LevelBoardText;

    //Magic Bottle Ref
    public MagicBottle m_MagicBottle;

    public GameCanvasOfLevel m_LevelCanvas;
    public GameObject m_MovesTextObj;

    public LevelPassPage m_LevelPassedPage;

    public WatchAdToDoPanel m_AddMovePanel;

    /// <summary>
    /// The top snapshot always matches the current board, because one is pushed after every refill
    /// settles; Undo relies on that.
    /// </summary>
    private History mHistory = new History();

    /// <summary>
    /// Counts add-move offers this level; the check is &lt;= 3, so counts 0 through 3 allow up to
    /// four offers.
    /// </summary>
    private int mAddMoveTimes;

    //Unlocks
    private StaticData.Data.UnlockData mUnlockData_Stone;
    /// <summary>
    /// Filled in Start by keyword match on the lowercase mRefName; RandFlowerType and
    /// StartGameFromLevel read mUnlockFromLevel on these fields directly, so each keyword needs a
    /// matching unlock entry.
    /// </summary>
    private StaticData.Data.UnlockData mUnlockData_BubbleFlower;
    private StaticData.Data.UnlockData mUnlockData_LadyBugFlower;
    private StaticData.Data.UnlockData mUnlockData_SwitchFlower;

    public IapRecommendPanel m_IapRecommendPanel;

    /// <summary>
    /// Reset per level and increased on every fall callback; on level 1 of the first proverb it
    /// decides which rule guide to show.
    /// </summary>
    private int mComboCount = 0;

    /// <summary>
    /// Set before the pass page opens and cleared by the page's close callback;
    /// UseLeftMovesAddScore polls it each frame.
    /// </summary>
    private bool mLevelPassPageShowing = false;

    /// <summary>
    /// The combo callbacks are registered before the deferred StartGame runs, so the board can
    /// report combos as soon as play begins.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        m_Board.SetComboFlowersCallback(OnFlowersCombo_AddScore, OnFlowersCombo_FallFlowers);
        m_LevelCanvas.gameObject.SetActive(false);
        m_LevelPassedPage.gameObject.SetActive(false);
        m_AddMovePanel.gameObject.SetActive(false);

        // Invoke finds the method by its string name, so renaming StartGame would silently stop
        // the game from starting.
        Invoke("StartGame", 0.05f);

        // The checks form one else-if chain, so a name that holds two keywords is assigned only to
        // the first one checked, and a later match in iteration order overwrites an earlier one.
        foreach (var pair in StaticDataMgr.mInstance.mUnlockDataMap)
        {
            var unlockData = pair.Value;
            string name = unlockData.mRefName.ToLower();
            if (name.Contains("stone"))
            {
                mUnlockData_Stone = unlockData;
            }
            else if (name.Contains("bubble"))
            {
                mUnlockData_BubbleFlower = unlockData;
            }
            else if (name.Contains("ladybug"))
            {
                mUnlockData_LadyBugFlower = unlockData;
            }
            else if (name.Contains("switch"))
            {
                mUnlockData_SwitchFlower = unlockData;
            }
        }
    }

    /// <summary>
    /// Awake runs before Start, so mInstance is set before the deferred StartGame and its delegates
    /// use it.
    /// </summary>
    void Awake()
    {
        mInstance = this;
        m_IapRecommendPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// First entry point: it resumes from the level and score totals saved in GlobalData, creates
    /// the board's flowers from that level's data, and then moves the state machine into "Game".
    /// </summary>
    void StartGame()
    {
        StartGameFromLevel(GlobalData.CurLevel, GlobalData.SavedTotalScore, GlobalData.SavedScoreRed, GlobalData.SavedScoreBlue, GlobalData.SavedScoreGreen, GlobalData.SavedScoreYellow);
        m_Board.CreateFlowers(mCurLevelData);

        ChangeState("Game", string.Empty);
    }

    /// <summary>
    /// Used both for the first start and for each following level; it resets per-level counters but
    /// keeps the total and per-color accumulated scores passed in.
    /// </summary>
    void StartGameFromLevel(ushort fromLevel, int curTotalScore, int redScore, int blueScore, int greenScore, int yellowScore)
    {
        // Setting timeScale to 1 makes the later WaitForSeconds and timed effects run at normal
        // speed.
        Time.timeScale = 1f;

        if (fromLevel > 1 && m_LevelCanvas.gameObject.activeInHierarchy)
        {
            m_LevelCanvas.Hide();
        }

        GameBg.LoadBackgroundForLevel(fromLevel);

        mCurLevel = fromLevel;
        // The dictionary indexer throws if the level has no entry; GotoNextLevel checks
        // ContainsKey before calling this.
        mCurLevelData = StaticDataMgr.mInstance.mLevelDataMap[mCurLevel];

        mComboCount = 0;

        mAddMoveTimes = 0;
        mAddSuperFlower = 0;
        mScore = curTotalScore;
        mRedAddupScore = redScore;
        mBlueAddupScore = blueScore;
        mGreenAddupScore = greenScore;
        mYellowAddupScore = yellowScore;

        Debug.Log("StartGame:level=" + fromLevel + " | red=" + mRedAddupScore + " | green=" + mGreenAddupScore + " | blue=" + mBlueAddupScore + " | yellow=" + mYellowAddupScore);

        mLeftMoves = mCurLevelData.mMoves;
        // On the first proverb only, levels 1 to 5 get 10, 8, 5, 3 and 2 extra moves; for example
        // level 2 with 20 moves in its data starts with 28.
        if (GlobalData.ProverbCount == 0 && mCurLevel == 1)
        {
            mLeftMoves += 10;
        }
        else if (GlobalData.ProverbCount == 0 && mCurLevel == 2)
        {
            mLeftMoves += 8;
        }
        else if (GlobalData.ProverbCount == 0 && mCurLevel == 3)
        {
            mLeftMoves += 5;
        }
        else if (GlobalData.ProverbCount == 0 && mCurLevel == 4)
        {
            mLeftMoves += 3;
        }
        else if (GlobalData.ProverbCount == 0 && mCurLevel == 5)
        {
            mLeftMoves += 2;
        }
        mUsedMoves = 0;

        FillColoredScores(mCurLevelData, GlobalData.CurProverbData.mDifficulty);

        // After 0.1 s the history is cleared and the board refilled; the first snapshot is pushed
        // only when the refill has finished, so the baseline for Undo is the filled board.
        EventMgr.DelayAction(delegate()
        {
            mHistory.ClearAll();
            FillNewFlowersFromTop(delegate()
            {
                mHistory.PushSnapshot(m_MagicBottle, m_Board);
            });
        }, 0.1f);

        EventMgr.FireEvent("MoveChanged");

        EventMgr.FireEvent("LevelChanged");

        UmengMgr.StartLevel("level" + CurLevelNumberOfAll);

        // Records whether any guide was queued; the bubble and ladybug guides and the delayed
        // level-number display only happen when none came before.
        bool showedGuide = false;
        if (GlobalData.ProverbCount == 0)
        {
            if (mInstance.mCurLevel == 1)
            {
                EventMgr.DelayAction(delegate()
                {
                    GuideMgr.ShowGuide("Guide_LinkRule");
                }, 1f);
                showedGuide = true;
            }
            if (mInstance.mCurLevel == 5)
            {
                EventMgr.DelayAction(delegate()
                {
                    GuideMgr.ShowGuide("Guide_LevelUpBottle");
                }, 1f);
                showedGuide = true;
            }
            if (mInstance.mCurLevel == 3)
            {
                EventMgr.DelayAction(delegate()
                {
                    GuideMgr.ShowGuide("Guide_SuperFlower");
                }, 1f);
                showedGuide = true;
            }
        }

        // The first-plant guide shows on the level right after that plant's unlock level while the
        // plant is still locked, and it tells the garden to show its own guide too.
        var firstPlantData = StaticDataMgr.mInstance.mPlantDataMap[1];
        if (mInstance.mCurLevel == (firstPlantData.mUnlockLevel + 1) && Garden.FlowerPlant.PlantData.IsPlantLocked(1) && GuideMgr.CanShowGuide("Guide_UnlockFirstFlower"))
        {
            GuideMgr.ShowGuide("Guide_UnlockFirstFlower");
            Garden.GardenMgr.mNeedShowGuide = true;
            showedGuide = true;
        }
        // For plant keys 2 through Count - 1, a plain tip is queued instead of a guide, and it
        // does not set showedGuide.
        for (ushort i = 2; i < StaticDataMgr.mInstance.mPlantDataMap.Count; i++)
        {
            var plantData = StaticDataMgr.mInstance.mPlantDataMap[i];
            if (mInstance.mCurLevel == (plantData.mUnlockLevel + 1) && Garden.FlowerPlant.PlantData.IsPlantLocked(i))
            {
                string title = StringMgr.Get("Congratulations");
                string content = StringMgr.Get("Guide_UnlockOtherPlant");
                GameTipMgr.AddTextIconTip(title, content, "Garden");
            }
        }

        int curLevelNumber = CurLevelNumberOfAll;
        // The bubble and ladybug guides each need the feature unlocked at the global level number
        // and present in this level; because each sets showedGuide, at most one of them shows per
        // level start.
        if (mUnlockData_BubbleFlower.mUnlockFromLevel <= curLevelNumber && mCurLevelData.mBubbleFlowerProbability > 0 && !showedGuide && GuideMgr.CanShowGuide("Guide_BubbleFlower_P1"))
        {
            EventMgr.DelayAction(delegate()
            {
                GuideMgr.ShowGuide("Guide_BubbleFlower_P1");
            }, 1f);
            showedGuide = true;
        }
        if (mUnlockData_LadyBugFlower.mUnlockFromLevel <= curLevelNumber && mCurLevelData.mLadyBugCount > 0 && !showedGuide && GuideMgr.CanShowGuide("Guide_Ladybug"))
        {
            EventMgr.DelayAction(delegate()
            {
                GuideMgr.ShowGuide("Guide_Ladybug");
            }, 1f);
            showedGuide = true;
        }

        bool showLevelText = !showedGuide;
        if (mCurLevel < 3)
        {
            showLevelText = false;
        }
        if (VersionInfo.mCurChannel == GlobalDefine.EChannel.TapTap)
        {
            showLevelText = false;
        }
        // The level board shows right away when a guide was queued, the level is below 3 or the
        // channel is TapTap; otherwise the bottle energy is filled and the board appears after 1
        // s. Turning it off and then on re-enables it even if it was already active.
        if (showLevelText)
        {
            m_MagicBottle.OnFillEnergyBtn();
            EventMgr.DelayAction(delegate()
            {
                m_LevelBoardText.text = mInstance.mCurLevel.ToString();
                m_LevelBoard.SetActive(false);
                m_LevelBoard.SetActive(true);
            }, 1f);
        }
        else
        {
            m_LevelBoardText.text = mInstance.mCurLevel.ToString();
            m_LevelBoard.SetActive(false);
            m_LevelBoard.SetActive(true);
        }
    }

    /// <summary>
    /// Each target is percent × level total × proverb difficulty, truncated to int; the blocks
    /// after it round targets whose last digit is 1 to 4 down to a multiple of 10.
    /// </summary>
    void FillColoredScores(StaticData.Data.LevelData levelData, float difficulty)
    {
        mRedScore = (int)(levelData.mRedScorePercent * levelData.mTotalScore * difficulty);
        mBlueScore = (int)(levelData.mBlueScorePercent * levelData.mTotalScore * difficulty);
        mYellowScore = (int)(levelData.mYellowScorePercent * levelData.mTotalScore * difficulty);
        mGreenScore = (int)(levelData.mGreenScorePercent * levelData.mTotalScore * difficulty);

        // Every point removed goes to the first other color, in fixed order, whose last digit is 5
        // to 9, or is dropped if none has one. For example, red 123 and blue 57 become red 120 and
        // blue 60. Values of 10 or less are left as they are.
        int remainder = mRedScore % 10;
        if (mRedScore > 10 && remainder > 0 && remainder < 5)
        {
            while (remainder > 0)
            {
                mRedScore -= 1;
                if (mBlueScore % 10 >= 5)
                {
                    mBlueScore += 1;
                }
                else if (mYellowScore % 10 >= 5)
                {
                    mYellowScore += 1;
                }
                else if (mGreenScore % 10 >= 5)
                {
                    mGreenScore += 1;
                }
                remainder = mRedScore % 10;
            }
        }

        remainder = mBlueScore % 10;
        if (mBlueScore > 10 && remainder > 0 && remainder < 5)
        {
            while (remainder > 0)
            {
                mBlueScore -= 1;
                if (mRedScore % 10 >= 5)
                {
                    mRedScore += 1;
                }
                else if (mYellowScore % 10 >= 5)
                {
                    mYellowScore += 1;
                }
                else if (mGreenScore % 10 >= 5)
                {
                    mGreenScore += 1;
                }
                remainder = mBlueScore % 10;
            }
        }

        remainder = mYellowScore % 10;
        if (mYellowScore > 10 && remainder > 0 && remainder < 5)
        {
            while (remainder > 0)
            {
                mYellowScore -= 1;
                if (mRedScore % 10 >= 5)
                {
                    mRedScore += 1;
                }
                else if (mBlueScore % 10 >= 5)
                {
                    mBlueScore += 1;
                }
                else if (mGreenScore % 10 >= 5)
                {
                    mGreenScore += 1;
                }
                remainder = mYellowScore % 10;
            }
        }

        remainder = mGreenScore % 10;
        if (mGreenScore > 10 && remainder > 0 && remainder < 5)
        {
            while (remainder > 0)
            {
                mGreenScore -= 1;
                if (mRedScore % 10 >= 5)
                {
                    mRedScore += 1;
                }
                else if (mBlueScore % 10 >= 5)
                {
                    mBlueScore += 1;
                }
                else if (mYellowScore % 10 >= 5)
                {
                    mYellowScore += 1;
                }
                remainder = mGreenScore % 10;
            }
        }

        // The maxima are taken after all four rounding passes, since a later pass can still raise
        // an earlier color.
        mMaxRedScore = mRedScore;
        mMaxBlueScore = mBlueScore;
        mMaxYellowScore = mYellowScore;
        mMaxGreenScore = mGreenScore;
    }

    /// <summary>
    /// Returns the remaining target for the color, or 0 for any color other than the four listed.
    /// </summary>
    public static int GetColoredScore(EColorType color)
    {
        switch (color)
        {
            case EColorType.Red:
                return mInstance.mRedScore;
            case EColorType.Blue:
                return mInstance.mBlueScore;
            case EColorType.Yellow:
                return mInstance.mYellowScore;
            case EColorType.Green:
                return mInstance.mGreenScore;
        }
        return 0;
    }

    /// <summary>
    /// Returns the level-start target, or 1 rather than 0 for any other color.
    /// </summary>
    public static int GetMaxColoredScore(EColorType color)
    {
        switch (color)
        {
            case EColorType.Red:
                return mInstance.mMaxRedScore;
            case EColorType.Blue:
                return mInstance.mMaxBlueScore;
            case EColorType.Yellow:
                return mInstance.mMaxYellowScore;
            case EColorType.Green:
                return mInstance.mMaxGreenScore;
        }
        return 1;
    }

    /// <summary>
    /// Registered with the Board in Start. The full combo score goes into the total, the color's
    /// accumulated total and the bottle's petals, while the remaining target only drops to 0; red
    /// 40 remaining with a 100 combo leaves red 0 and adds 100 to the red total.
    /// </summary>
    public void OnFlowersCombo_AddScore(EColorType colorType, int score, bool reduceMove)
    {
        int oldScore = mScore;
        mScore += score;
        switch (colorType)
        {
            case EColorType.Red:
                mRedScore = Mathf.Max(0, mRedScore - score);
                mRedAddupScore += score;
                break;
            case EColorType.Yellow:
                mYellowScore = Mathf.Max(0, mYellowScore - score);
                mYellowAddupScore += score;
                break;
            case EColorType.Blue:
                mBlueScore = Mathf.Max(0, mBlueScore - score);
                mBlueAddupScore += score;
                break;
            case EColorType.Green:
                mGreenScore = Mathf.Max(0, mGreenScore - score);
                mGreenAddupScore += score;
                break;
        }
        m_MagicBottle.AddPetals(score);

        // A move is spent only when the board asks for it and some are left, so mLeftMoves never
        // goes below 0 here; the low-moves sound plays at 5 or fewer.
        if (reduceMove && mLeftMoves > 0)
        {
            mLeftMoves--;
            mUsedMoves++;
            EventMgr.FireEvent("MoveChanged");

            if (mLeftMoves <= 5)
            {
                SoundMgr.PlaySoundEffect("MoveRunningLow");
            }
        }

        // Each threshold is checked on its own, so a jump from 4000 to 12000 grants both the 5000
        // and the 10000 achievement.
        if (oldScore < 5000 && mScore >= 5000)
        {
            AchievementMgr.ActiveAchievement("TotalScore_5000");
        }
        if (oldScore < 10000 && mScore >= 10000)
        {
            AchievementMgr.ActiveAchievement("TotalScore_10000");
        }
        if (oldScore < 30000 && mScore >= 30000)
        {
            AchievementMgr.ActiveAchievement("TotalScore_30000");
        }
        if (oldScore < 80000 && mScore >= 80000)
        {
            AchievementMgr.ActiveAchievement("TotalScore_80000");
        }
        if (oldScore < 150000 && mScore >= 150000)
        {
            AchievementMgr.ActiveAchievement("TotalScore_150000");
        }
        if (oldScore < 300000 && mScore >= 300000)
        {
            AchievementMgr.ActiveAchievement("TotalScore_300000");
        }
        if (oldScore < 450000 && mScore >= 450000)
        {
            AchievementMgr.ActiveAchievement("TotalScore_450000");
        }
        if (oldScore < 550000 && mScore >= 550000)
        {
            AchievementMgr.ActiveAchievement("TotalScore_550000");
        }
        if (oldScore < 800000 && mScore >= 800000)
        {
            AchievementMgr.ActiveAchievement("TotalScore_800000");
        }
        if (oldScore < 1000000 && mScore >= 1000000)
        {
            AchievementMgr.ActiveAchievement("TotalScore_1000000");
        }
    }

    /// <summary>
    /// The second Board callback; it works from the remaining targets and moves as they stand when
    /// it runs, and it handles three cases: level passed, out of moves, or continue.
    /// </summary>
    public void OnFlowersCombo_FallFlowers(EColorType colorType, int score, bool reduceMove)
    {
        // Passing clears the history so there is no undo across the pass, and the leftover-move
        // bonus starts only once the flowers have fallen.
        if (mRedScore == 0 && mYellowScore == 0 && mBlueScore == 0 && mGreenScore == 0)
        {
            mHistory.ClearAll();

            m_Board.FallAllFlowers(delegate()
            {
                StartCoroutine(UseLeftMovesAddScore());
            });

            UmengMgr.FinishLevel("level" + CurLevelNumberOfAll);

            // Only the tightest bracket reached is granted; 6 used moves gives PassIn7Moves alone.
            // PassInLastMove is checked separately.
            if (mUsedMoves <= 5)
            {
                AchievementMgr.ActiveAchievement("PassIn5Moves");
            }
            else if (mUsedMoves <= 7)
            {
                AchievementMgr.ActiveAchievement("PassIn7Moves");
            }
            else if (mUsedMoves <= 10)
            {
                AchievementMgr.ActiveAchievement("PassIn10Moves");
            }
            else if (mUsedMoves <= 15)
            {
                AchievementMgr.ActiveAchievement("PassIn15Moves");
            }
            if (mLeftMoves == 0)
            {
                AchievementMgr.ActiveAchievement("PassInLastMove");
            }
        }
        else if (mLeftMoves == 0)
        {
            // Accepting the panel adds 5 moves and refills with a fresh history; declining, or
            // running out of offers, records the failure and goes to the result state.
            if (mAddMoveTimes <= 3)
            {
                mAddMoveTimes++;
                m_AddMovePanel.Show(delegate()
                {
                    AddMoves(5);
                    mHistory.ClearAll();
                    m_Board.FallAllFlowers(delegate()
                    {
                        FillNewFlowersFromTop(delegate()
                        {
                            mHistory.PushSnapshot(m_MagicBottle, m_Board);
                        });
                    });
                    AchievementMgr.ActiveAchievement("AdAddMove");
                }, delegate()
                {
                    UmengMgr.FailedLevel("level" + CurLevelNumberOfAll);
                    OnGameLose();
                }, "AddMove");
            }
            else
            {
                UmengMgr.FailedLevel("level" + CurLevelNumberOfAll);
                OnGameLose();
            }
        }
        else
        {
            // Normal turn: the snapshot is pushed and the dead-board check runs only after the
            // refill finishes.
            m_Board.FallAllFlowers(delegate()
            {
                FillNewFlowersFromTop(delegate()
                {
                    mHistory.PushSnapshot(m_MagicBottle, m_Board);
                    m_Board.CheckDead();
                });

                // The ladybug moves and switch flips run right after the refill is started, not in
                // its finish callback.
                var ladybugFlowers = m_Board.GetLadybugFlowers();
                var lastRandFlowers = new List<Flower>(ladybugFlowers);
                foreach (var ladybugFlower in ladybugFlowers)
                {
                    var randFlower = m_Board.GetRandomNormalFlower(lastRandFlowers);
                    // Each pick excludes the current ladybug flowers and the flowers already
                    // chosen, so no two ladybugs land on the same flower; a null result is added
                    // too and its ladybug stays put.
                    lastRandFlowers.Add(randFlower);
                    if (randFlower != null)
                    {
                        var ladybug = ladybugFlower.ChangeFromLadybugFlowerToNormal();
                        randFlower.ChangeFromNormalToLadyBugFlower(ladybug);
                    }
                }

                var switchFlowers = m_Board.GetSwitchFlowers();
                foreach (var switchFlower in switchFlowers)
                {
                    m_Board.SwitchFlowerDoSwitch(switchFlower);
                }
            });
        }

        // Incremented in all three branches, including pass and lose.
        mComboCount++;

        if (GlobalData.ProverbCount == 0)
        {
            if (mCurLevel == 1)
            {
                if (mComboCount == 1)
                {
                    GuideMgr.ShowGuide("Guide_NumberInflateRule");
                }
                else if (mComboCount == 3)
                {
                    GuideMgr.ShowGuide("Guide_ScoreRule");
                }
                else if (mComboCount == 4)
                {
                    GuideMgr.ShowGuide("Guide_ScoreRule");
                }
                else if (mComboCount == 5)
                {
                    GuideMgr.ShowGuide("Guide_MoveLimitation");
                }
            }
            else if (mCurLevel == 2 && mComboCount == 1)
            {
                GuideMgr.ShowGuide("Guide_Undo");
            }
        }

        // Only the highest bracket reached is granted per call, so a 1600-point combo grants 1500
        // alone.
        if (score >= 2000)
        {
            AchievementMgr.ActiveAchievement("2000_ScoreInOneMove");
        }
        else if (score >= 1700)
        {
            AchievementMgr.ActiveAchievement("1700_ScoreInOneMove");
        }
        else if (score >= 1500)
        {
            AchievementMgr.ActiveAchievement("1500_ScoreInOneMove");
        }
        else if (score >= 1300)
        {
            AchievementMgr.ActiveAchievement("1300_ScoreInOneMove");
        }
        else if (score >= 1100)
        {
            AchievementMgr.ActiveAchievement("1100_ScoreInOneMove");
        }
        else if (score >= 900)
        {
            AchievementMgr.ActiveAchievement("900_ScoreInOneMove");
        }
        else if (score >= 700)
        {
            AchievementMgr.ActiveAchievement("700_ScoreInOneMove");
        }
        else if (score >= 500)
        {
            AchievementMgr.ActiveAchievement("500_ScoreInOneMove");
        }
        else if (score >= 300)
        {
            AchievementMgr.ActiveAchievement("300_ScoreInOneMove");
        }
        else if (score >= 200)
        {
            AchievementMgr.ActiveAchievement("200_ScoreInOneMove");
        }
        else if (score >= 100)
        {
            AchievementMgr.ActiveAchievement("100_ScoreInOneMove");
        }
    }

    /// <summary>
    /// Saves the failure and high score before firing GameLose and switching to the "Result" state
    /// with "lose".
    /// </summary>
    void OnGameLose()
    {
        GlobalData.OnLevelFailed(mCurLevel);
        GlobalData.UpdateHighScore(mScore);

        EventMgr.FireEvent("GameLose");
        ChangeState("Result", "lose");
    }

    /// <summary>
    /// Input is disabled, then the coroutine waits for the pass page to close. Each round refills,
    /// spends one move per row from index BoardStage - 1 down, and stops at 0 moves; with 3 moves
    /// and BoardStage 5, rows 4, 3 and 2 blast. Row scores go into totals only, not into the
    /// remaining targets.
    /// </summary>
    IEnumerator UseLeftMovesAddScore()
    {
        m_Board.OperateMode = Board.EOperateMode.None;

        mLevelPassPageShowing = true;
        m_LevelPassedPage.gameObject.SetActive(true);
        m_LevelPassedPage.Show(mAddSuperFlower, delegate()
        {
            mLevelPassPageShowing = false;
        });

        while (mLevelPassPageShowing)
        {
            yield return null;
        }

        while (mLeftMoves > 0)
        {
            FillNewFlowersFromTop(null);

            yield return new WaitForSeconds(0.5f);
            int boardStage = m_Board.BoardStage;
            for (int i = 0; i < boardStage; i++)
            {
                Vector3 startPos = m_MovesTextObj.transform.position;
                // Range(0, 100) on ints yields 0 to 99, so column 2 is picked for 51 to 99, 49
                // times in 100.
                Vector3 endPos = m_Board.GetFlowerPos(boardStage - i - 1, UnityEngine.Random.Range(0, 100) > 50 ? 2 : 3);
                // Both ends end up at the flower's z minus 1, so the flight stays on one plane.
                startPos.z = endPos.z - 1;
                endPos.z = startPos.z;

                // row is declared inside the loop so each hit callback keeps its own value rather
                // than the shared loop variable i.
                var row = boardStage - i - 1;
                StartCoroutine(_UseMoveFlyEffectProcess("ButterflyDown", startPos, endPos, delegate()
                {
                    mRedAddupScore += m_Board.GetRowColoredScore(row, EColorType.Red);
                    mBlueAddupScore += m_Board.GetRowColoredScore(row, EColorType.Blue);
                    mGreenAddupScore += m_Board.GetRowColoredScore(row, EColorType.Green);
                    mYellowAddupScore += m_Board.GetRowColoredScore(row, EColorType.Yellow);
                    mScore += m_Board.BlastRow(row);

                    SoundMgr.PlaySoundEffect("Combo");
                }));

                mLeftMoves--;

                EventMgr.FireEvent("MoveChanged");

                if (mLeftMoves == 0)
                {
                    break;
                }

                yield return new WaitForSeconds(0.2f);
            }

            yield return new WaitForSeconds(1f);
        }

        yield return new WaitForSeconds(1f);

        GotoNextLevel();
    }

    /// <summary>
    /// If the effect can't be created, the coroutine ends without calling hitAction, so that row
    /// scores nothing although its move was already spent.
    /// </summary>
    IEnumerator _UseMoveFlyEffectProcess(string flyEffectName, Vector3 startPos, Vector3 endPos, System.Action hitAction)
    {
        GameObject eff = EffectCreator.CreateEffect(flyEffectName, startPos);
        if (eff == null)
        {
            Debug.LogError("Create effect failed:" + flyEffectName);
            yield break;
        }

        eff.transform.position = startPos;

        Vector3 position = startPos;
        float flySpeed = 0.1f;
        Vector3 dir = Vector3.zero;
        Vector3 newdir = Vector3.zero;

        // Speed starts at 0.1 units per second and grows by 10 per second; the flight ends when a
        // step passes the target, which the dot product of the old and new offsets reveals by
        // dropping to 0 or below.
        while (true)
        {
            dir = endPos - position;
            position += dir.normalized * Time.deltaTime * flySpeed;
            newdir = endPos - position;
            if (Vector3.Dot(dir, newdir) <= 0)
            {
                position = endPos;
                break;
            }

            eff.transform.position = position;

            flySpeed += 10 * Time.deltaTime;
            yield return null;
        }

        eff.transform.position = endPos;

        // hitAction runs straight after Destroy is scheduled, since Destroy with a delay removes
        // the object 0.1 to 0.3 s later.
        Destroy(eff, UnityEngine.Random.Range(0.1f, 0.3f));

        if (hitAction != null)
        {
            hitAction();
        }
    }

    /// <summary>
    /// Progress is saved before the pass animation plays. After it, input comes back and the next
    /// level starts, with an interstitial first when mCurLevel is a multiple of
    /// sPassLevelAdInterval; with an interval of 3 that is after levels 3, 6 and 9. With no next
    /// level the run is won.
    /// </summary>
    void GotoNextLevel()
    {
        m_Board.OperateMode = Board.EOperateMode.None;
        m_LevelCanvas.gameObject.SetActive(true);
        // OnLevelPassed takes the colors as red, blue, yellow, green, while StartGameFromLevel
        // takes red, blue, green, yellow; each call keeps its own order.
        GlobalData.OnLevelPassed(mCurLevel, mScore, mRedAddupScore, mBlueAddupScore, mYellowAddupScore, mGreenAddupScore);
        GlobalData.UpdateHighScore(mScore);

        ushort nextLevel = (ushort)(mCurLevel + 1);
        if (StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(nextLevel))
        {
            m_LevelCanvas.ShowLevelPassAnimation(mCurLevel, delegate()
            {
                m_Board.OperateMode = Board.EOperateMode.Normal;
                if ((mCurLevel % GlobalData.sPassLevelAdInterval) == 0)
                {
                    AdManager.ShowInterstitial(delegate()
                    {
                        StartGameFromLevel(nextLevel, mScore, mRedAddupScore, mBlueAddupScore, mGreenAddupScore, mYellowAddupScore);
                    }, "LevelPass");
                }
                else
                {
                    StartGameFromLevel(nextLevel, mScore, mRedAddupScore, mBlueAddupScore, mGreenAddupScore, mYellowAddupScore);
                }
            });
        }
        else
        {
            m_LevelCanvas.ShowLevelPassAnimation(mCurLevel, delegate()
            {
                OnGameWin();
            });
        }

        // Achievements exist only for the listed levels; a level such as 4 grants none.
        if (mCurLevel == 1)
        {
            AchievementMgr.ActiveAchievement("PassLevel_1");
        }
        else if (mCurLevel == 2)
        {
            AchievementMgr.ActiveAchievement("PassLevel_2");
        }
        else if (mCurLevel == 3)
        {
            AchievementMgr.ActiveAchievement("PassLevel_3");
        }
        else if (mCurLevel == 5)
        {
            AchievementMgr.ActiveAchievement("PassLevel_5");
        }
        else if (mCurLevel == 10)
        {
            AchievementMgr.ActiveAchievement("PassLevel_10");
        }
        else if (mCurLevel == 15)
        {
            AchievementMgr.ActiveAchievement("PassLevel_15");
        }
        else if (mCurLevel == 20)
        {
            AchievementMgr.ActiveAchievement("PassLevel_20");
        }
    }

    /// <summary>
    /// Marks every level from the current one to the last as passed with the current totals,
    /// advancing mCurLevel without rebuilding the board, then plays the last pass animation and
    /// wins.
    /// </summary>
    void TestPassAllLevel()
    {
        m_Board.OperateMode = Board.EOperateMode.None;
        m_LevelCanvas.gameObject.SetActive(true);
        while (true)
        {
            GlobalData.OnLevelPassed(mCurLevel, mScore, mRedAddupScore, mBlueAddupScore, mYellowAddupScore, mGreenAddupScore);
            GlobalData.UpdateHighScore(mScore);

            ushort nextLevel = (ushort)(mCurLevel + 1);
            if (StaticDataMgr.mInstance.mLevelDataMap.ContainsKey(nextLevel))
            {
                mCurLevel = nextLevel;
            }
            else
            {
                m_LevelCanvas.ShowLevelPassAnimation(mCurLevel, delegate()
                {
                    OnGameWin();
                });
                break;
            }
        }
    }

    /// <summary>
    /// UnlockNewProverb runs before StartNewGame resets progress, and its result tells the temple
    /// whether something new was unlocked.
    /// </summary>
    void OnGameWin()
    {
        bool unlocked = GlobalData.UnlockNewProverb();

        GlobalData.StartNewGame();

        TempleMgr.EnterTemple(unlocked);
    }

    /// <summary>
    /// Passes the current level data so the new flowers follow this level's settings;
    /// UseLeftMovesAddScore passes null as finishAction.
    /// </summary>
    void FillNewFlowersFromTop(System.Action finishAction)
    {
        m_Board.FillFlowersFromTop(mCurLevelData, finishAction);
    }

    /// <summary>
    /// Adds moves without changing mUsedMoves, so extra moves don't affect the pass-in-N
    /// achievements.
    /// </summary>
    public void AddMoves(int count)
    {
        mLeftMoves += count;
        SoundMgr.PlaySoundEffect("AddMove");

        EventMgr.FireEvent("MoveChanged");
    }

    /// <summary>
    /// Removes one flower, then collapses and refills the board and pushes a snapshot; no move or
    /// score changes.
    /// </summary>
    public void RemoveFlower(Flower flower)
    {
        m_Board.RemoveFlower(flower);
        m_Board.FallAllFlowers(delegate()
        {
            FillNewFlowersFromTop(delegate()
            {
                mHistory.PushSnapshot(m_MagicBottle, m_Board);
            });
        });
    }

    /// <summary>
    /// The top snapshot is the current state, so the first pop discards it and the second gives the
    /// previous turn; pushing afterwards makes the restored state the top again. For example,
    /// snapshots A, B, C become A, B with the game showing B.
    /// </summary>
    public void Undo()
    {
        if (!CanUndo)
        {
            return;
        }

        mHistory.PopSnapshot();

        GameStateSnapshot snapshot = mHistory.PopSnapshot();
        if (snapshot == null)
        {
            return;
        }

        // Only the total, the four remaining targets and the move counts are restored; the
        // accumulated color totals and mComboCount keep their values.
        mScore = snapshot.mScore;
        mRedScore = snapshot.mRedScore;
        mBlueScore = snapshot.mBlueScore;
        mYellowScore = snapshot.mYellowScore;
        mGreenScore = snapshot.mGreenScore;
        mLeftMoves = snapshot.mLeftMoves;
        mUsedMoves = snapshot.mUsedMoves;

        EventMgr.FireEvent("MoveChanged");

        m_MagicBottle.LoadData(snapshot.mNeedPetals, snapshot.mCurPetals);
        m_Board.LoadFromSnapshot(snapshot.mBoardSnapshot);

        mHistory.PushSnapshot(m_MagicBottle, m_Board);

        AchievementMgr.ActiveAchievement("Undo");
    }

    /// <summary>
    /// Needs at least two snapshots: the current state and one to return to.
    /// </summary>
    public bool CanUndo
    {
        get
        {
            return mHistory.SnapshotCount > 1;
        }
    }

    /// <summary>
    /// Saves the current level and reloads the Game scene, so StartGame restarts this level from
    /// the totals saved in GlobalData.
    /// </summary>
    public void Revive()
    {
        GlobalData.CurLevel = mCurLevel;
        GlobalData.Save();

        SceneLoader.LoadScene("Game", string.Empty);
    }

    /// <summary>
    /// Cumulative probability bands start at 0.1, so a roll of 0.1 or less never picks stone,
    /// bubble or switch. With stone 0.05, bubble 0.1 and switch 0.05 all unlocked, the bands are
    /// (0.1, 0.15], (0.15, 0.25] and (0.25, 0.3].
    /// </summary>
    public EFlowerType RandFlowerType()
    {
        int curLevelNumber = CurLevelNumberOfAll;

        float rand = UnityEngine.Random.Range(0f, 1f);
        // A locked type, or stone once the board holds 4 or more, adds no band, and the later
        // bands start lower.
        float lastRand = 0.1f;
        if (mUnlockData_Stone.mUnlockFromLevel <= curLevelNumber && m_Board.StoneCount < 4)
        {
            if (rand > lastRand && rand <= (lastRand + mCurLevelData.mStoneProbability))
            {
                return EFlowerType.Stone;
            }
            lastRand += mCurLevelData.mStoneProbability;
        }

        if (mUnlockData_BubbleFlower.mUnlockFromLevel <= curLevelNumber)
        {
            if (rand > lastRand && rand <= (lastRand + mCurLevelData.mBubbleFlowerProbability))
            {
                return EFlowerType.BubbleFlower;
            }
            lastRand += mCurLevelData.mBubbleFlowerProbability;
        }

        if (mUnlockData_SwitchFlower.mUnlockFromLevel <= curLevelNumber)
        {
            if (rand > lastRand && rand <= (lastRand + mCurLevelData.mSwitchFlowerProbability))
            {
                return EFlowerType.SwitchFlower;
            }
            lastRand += mCurLevelData.mSwitchFlowerProbability;
        }

        // The ladybug check ignores the bands and takes any roll of 0.2 or less that the bands
        // above did not already claim, and only while the board has fewer ladybugs than the level
        // allows.
        if (mUnlockData_LadyBugFlower.mUnlockFromLevel <= curLevelNumber)
        {
            if (m_Board.LadyBugCount < mCurLevelData.mLadyBugCount)
            {
                if (rand <= 0.2f)
                {
                    return EFlowerType.LadyBugFlower;
                }
            }
        }

        return EFlowerType.Normal;
    }

    /// <summary>
    /// Combines the proverb index (ProverbCount + 1) with the level inside it through
    /// ConvertLevelNumber; unlock checks and the UmengMgr level labels use this number rather than
    /// mCurLevel.
    /// </summary>
    private int CurLevelNumberOfAll
    {
        get
        {
            return GlobalData.ConvertLevelNumber(GlobalData.ProverbCount + 1, mCurLevel);
        }
    }
}
