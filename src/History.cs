/*
 * Keeps an undo history of game states. PushSnapshot copies the scores and moves from GameLogic's
 * shared instance, the bottle's petal progress and each board cell into a new snapshot.
 * PopSnapshot hands back and removes the newest one, returning null when the history is empty.
 * Every change, including ClearAll, fires "HistoryChanged" with this history as the parameter so
 * listeners can refresh, for example by reading SnapshotCount.
 */
using UnityEngine;
using System.Collections.Generic;

public class History
{
    private List<GameStateSnapshot> mGameStateSnapshotList = new List<GameStateSnapshot>();

    public void PushSnapshot(MagicBottle magicBottle, Board board)
    {
        GameStateSnapshot snapshot = new GameStateSnapshot();
        snapshot.mScore = GameLogic.mInstance.mScore;
        snapshot.mRedScore = GameLogic.mInstance.mRedScore;
        snapshot.mBlueScore = GameLogic.mInstance.mBlueScore;
        snapshot.mYellowScore = GameLogic.mInstance.mYellowScore;
        snapshot.mGreenScore = GameLogic.mInstance.mGreenScore;
        snapshot.mLeftMoves = GameLogic.mInstance.mLeftMoves;
        snapshot.mUsedMoves = GameLogic.mInstance.mUsedMoves;
        snapshot.mNeedPetals = magicBottle.NeedPetals;
        snapshot.mCurPetals = magicBottle.CurPetals;
        List<List<Flower>> flowerList = board.FlowerList;
        for (int i = 0; i < flowerList.Count; i++)
        {
            List<GameStateSnapshot.FlowerSnapshot> rowSnapshot = new List<GameStateSnapshot.FlowerSnapshot>();
            snapshot.mBoardSnapshot.Add(rowSnapshot);
            // Each row is read up to the first row's length, so every row must be at least that
            // long; null cells stay null in the copy.
            for (int j = 0; j < flowerList[0].Count; j++)
            {
                Flower flower = flowerList[i][j];
                if (flower == null)
                {
                    rowSnapshot.Add(null);
                }
                else
                {
                    GameStateSnapshot.FlowerSnapshot flowerSnapshot = new GameStateSnapshot.FlowerSnapshot();
                    flowerSnapshot.mMainType = flower.mMainType;
                    flowerSnapshot.mColorType = flower.mColorType;
                    flowerSnapshot.mNumber = flower.mNumber;
                    flowerSnapshot.mIsNumberIncreased = flower.NumberIncreased;
                    rowSnapshot.Add(flowerSnapshot);
                }
            }
        }

        mGameStateSnapshotList.Add(snapshot);

        // Only the two newest snapshots are kept: pushing a third drops the oldest at index 0, so
        // at most two undo steps exist.
        if (mGameStateSnapshotList.Count > 2)
        {
            mGameStateSnapshotList.RemoveAt(0);
        }

        EventMgr.FireEvent("HistoryChanged", this);
    }

    public GameStateSnapshot PopSnapshot()
    {
        if (mGameStateSnapshotList.Count > 0)
        {
            // Last in, first out: the newest snapshot is returned and removed.
            GameStateSnapshot ret = mGameStateSnapshotList[mGameStateSnapshotList.Count - 1];

            mGameStateSnapshotList.RemoveAt(mGameStateSnapshotList.Count - 1);

            EventMgr.FireEvent("HistoryChanged", this);

            return ret;
        }

        return null;
    }

    public int SnapshotCount
    {
        get { return mGameStateSnapshotList.Count; }
    }

    public void ClearAll()
    {
        mGameStateSnapshotList.Clear();
        EventMgr.FireEvent("HistoryChanged", this);
    }
}
