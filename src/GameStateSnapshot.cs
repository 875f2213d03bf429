/*
 * Plain data holder for one restorable game moment: total and per-colour scores, move counters,
 * magic bottle petal progress, and a row-by-row board grid whose empty cells are stored as null.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameStateSnapshot
{
    public class FlowerSnapshot
    {
        public EFlowerType mMainType;
        public EColorType mColorType;
        public int mNumber = 1;
        public bool mIsNumberIncreased;
    }

    public int mScore;
    public int mRedScore;
    public int mBlueScore;
    public int mYellowScore;
    public int mGreenScore;
    public int mLeftMoves;
    public int mUsedMoves;

    public List<List<FlowerSnapshot>> mBoardSnapshot = new List<List<FlowerSnapshot>>();
    public int mCurPetals = 0;
    public int mNeedPetals = 1;
}
