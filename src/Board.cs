/*
 * Keeps a grid of Flower objects indexed [row][column], turns a pointer drag over same-coloured
 * neighbouring flowers into a combo, and animates flowers into their cells. While OperateMode is
 * Normal and no move is running, Update reads the pointer every frame and builds the link through
 * OnPointerOverFlower. On release, a link of three or more goes to DoCombo, which removes it,
 * updates the neighbours and passes the colour and score to the two callbacks. FallAllFlowers and
 * FillFlowersFromTop change only the cells and each flower's mRow; _MoveFlowersProcess then moves
 * the objects to GetFlowerPos, counting running moves in mMovingCount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The flower grid, row 0 at the bottom. Reads the player's link drag, scores a combo and moves
/// flowers down into empty cells.
/// </summary>
public class Board : MonoBehaviour
{
    public enum EOperateMode
    {
        None,
        Normal,
    }

    /// <summary>
    /// Columns are fixed at 6, while the row count comes from m_BoardStage, which is 7 unless the
    /// scene sets it.
    /// </summary>
    const int ColCount = 6;
    /// <summary>
    /// Measured in world units per second, so at 30 frames a second a flower covers half a cell per
    /// frame.
    /// </summary>
    const float MoveSpeed = 15f;

    public int m_BoardStage = 7;
    public float m_CellSize = 1f;

    public EOperateMode OperateMode { get; set; }

    private List<List<Flower>> mFlowerList = new List<List<Flower>>();
    /// <summary>
    /// Held in drag order; the first flower sets the colour of the whole link.
    /// </summary>
    private List<Flower> mLinkedFlowers = new List<Flower>();
    private bool mMouseDown;
    /// <summary>
    /// Number of move coroutines running; input is blocked while it is above zero.
    /// </summary>
    private int mMovingCount;

    private System.Action<EColorType, int, bool> mAddScoreCallback;
    private System.Action<EColorType, int, bool> mFallFlowersCallback;

    public int BoardStage { get { return m_BoardStage; } }

    public List<List<Flower>> FlowerList { get { return mFlowerList; } }

    public int StoneCount { get { return GetFlowersOfType(EFlowerType.Stone).Count; } }

    public int LadyBugCount { get { return GetFlowersOfType(EFlowerType.LadyBugFlower).Count; } }

    void Awake()
    {
        // Builds the empty grid at startup, so cells can be indexed before any flower is created.
        ClearFlowers();
    }

    public static Color GetColorValue(EColorType colorType)
    {
        switch (colorType)
        {
            case EColorType.Red:
                return new Color(0.93f, 0.26f, 0.3f);
            case EColorType.Blue:
                return new Color(0.27f, 0.55f, 0.95f);
            case EColorType.Yellow:
                return new Color(0.98f, 0.8f, 0.2f);
            case EColorType.Green:
                return new Color(0.35f, 0.8f, 0.3f);
        }
        // Any colour not listed gives white.
        return Color.white;
    }

    public void SetComboFlowersCallback(System.Action<EColorType, int, bool> addScoreCallback, System.Action<EColorType, int, bool> fallFlowersCallback)
    {
        mAddScoreCallback = addScoreCallback;
        mFallFlowersCallback = fallFlowersCallback;
    }

    public Vector3 GetFlowerPos(int row, int col)
    {
        // Cell centres are one m_CellSize apart from the board's origin; e.g. row 2, column 3 with
        // the board at -2.5, -4 and size 1 gives 0.5, -2.
        return transform.position + new Vector3(col * m_CellSize, row * m_CellSize, 0);
    }

    public void CreateFlowers(StaticData.Data.LevelData levelData)
    {
        ClearFlowers();
        for (int i = 0; i < m_BoardStage; i++)
        {
            for (int j = 0; j < ColCount; j++)
            {
                // Every cell gets a random type, a random colour and number 1; CheckDead then
                // recolours the board if no link is possible.
                CreateFlower(i, j, GameLogic.mInstance.RandFlowerType(), RandColor(), 1, false).transform.position = GetFlowerPos(i, j);
            }
        }
        CheckDead();
    }

    /// <summary>
    /// New flowers start above the board and drop into the empty cells of their column.
    /// </summary>
    public void FillFlowersFromTop(StaticData.Data.LevelData levelData, System.Action finishAction)
    {
        for (int j = 0; j < ColCount; j++)
        {
            // Counts the new flowers in this column, so each one starts a row higher than the one
            // before.
            int newCount = 0;
            for (int i = 0; i < m_BoardStage; i++)
            {
                if (mFlowerList[i][j] == null)
                {
                    // Empty cells are found from the bottom up. With rows 5 and 6 empty in a 7-row
                    // board, the new flowers start at rows 7 and 8 and keep that order while
                    // falling.
                    CreateFlower(i, j, GameLogic.mInstance.RandFlowerType(), RandColor(), 1, false).transform.position = GetFlowerPos(m_BoardStage + newCount, j);
                    newCount++;
                }
            }
        }
        StartCoroutine(_MoveFlowersProcess(finishAction));
    }

    public void FallAllFlowers(System.Action finishAction)
    {
        for (int j = 0; j < ColCount; j++)
        {
            // Next free row from the bottom; it never passes i, so a flower only moves into a cell
            // that has already been visited.
            int toRow = 0;
            for (int i = 0; i < m_BoardStage; i++)
            {
                Flower flower = mFlowerList[i][j];
                if (flower != null)
                {
                    // Clearing the old cell first keeps the flower in place when toRow equals i;
                    // e.g. flowers in rows 1 and 3 end up in rows 0 and 1.
                    mFlowerList[i][j] = null;
                    mFlowerList[toRow][j] = flower;
                    flower.mRow = toRow;
                    toRow++;
                }
            }
        }
        StartCoroutine(_MoveFlowersProcess(finishAction));
    }

    public void RemoveFlower(Flower flower)
    {
        // The cell is cleared at once, while the engine destroys the object later in the frame.
        mFlowerList[flower.mRow][flower.mCol] = null;
        Destroy(flower.gameObject);
    }

    public int GetRowColoredScore(int row, EColorType colorType)
    {
        int score = 0;
        foreach (Flower flower in mFlowerList[row])
        {
            if (flower != null && flower.mColorType == colorType)
            {
                // Ten points per number point; e.g. a red 2 and a red 3 in the row give 50.
                score += flower.mNumber * 10;
            }
        }
        return score;
    }

    public int BlastRow(int row)
    {
        int score = 0;
        // A copy is iterated because RemoveFlower writes into this same row list, which would make
        // a foreach over the list throw.
        foreach (Flower flower in mFlowerList[row].ToArray())
        {
            if (flower != null)
            {
                score += flower.mNumber * 10;
                RemoveFlower(flower);
            }
        }
        return score;
    }

    public List<Flower> GetLadybugFlowers()
    {
        return GetFlowersOfType(EFlowerType.LadyBugFlower);
    }

    public List<Flower> GetSwitchFlowers()
    {
        return GetFlowersOfType(EFlowerType.SwitchFlower);
    }

    public Flower GetRandomNormalFlower(List<Flower> excludeFlowers)
    {
        List<Flower> flowers = GetFlowersOfType(EFlowerType.Normal);
        // Returns null when every normal flower is excluded or none is left.
        flowers.RemoveAll(excludeFlowers.Contains);
        if (flowers.Count == 0)
        {
            return null;
        }
        return flowers[Random.Range(0, flowers.Count)];
    }

    public void SwitchFlowerDoSwitch(Flower flower)
    {
        // Steps the colour value by one and wraps 3 back to 0.
        flower.mColorType = (EColorType)(((int)flower.mColorType + 1) % 4);
        flower.UpdateView();
    }

    /// <summary>
    /// While no link of three is left, the normal flowers get new colours. The tries are capped
    /// for a board with too few normal flowers.
    /// </summary>
    public void CheckDead()
    {
        // Each try recolours all normal flowers at once; after 100 tries the board is left as it
        // is.
        for (int tries = 0; tries < 100 && !HasLink(); tries++)
        {
            foreach (Flower flower in GetFlowersOfType(EFlowerType.Normal))
            {
                flower.mColorType = RandColor();
                flower.UpdateView();
            }
        }
    }

    public void LoadFromSnapshot(List<List<GameStateSnapshot.FlowerSnapshot>> boardSnapshot)
    {
        ClearFlowers();
        for (int i = 0; i < m_BoardStage; i++)
        {
            for (int j = 0; j < ColCount; j++)
            {
                GameStateSnapshot.FlowerSnapshot snapshot = boardSnapshot[i][j];
                // A null entry leaves its cell empty, and the snapshot needs at least m_BoardStage
                // rows of 6 entries.
                if (snapshot != null)
                {
                    CreateFlower(i, j, snapshot.mMainType, snapshot.mColorType, snapshot.mNumber, snapshot.mIsNumberIncreased).transform.position = GetFlowerPos(i, j);
                }
            }
        }
    }

    void Update()
    {
        // No input while flowers are moving, so a combo always works on a settled board.
        if (OperateMode != EOperateMode.Normal || mMovingCount > 0)
        {
            // Dropping the press here means a drag held through a move has to be started again.
            mMouseDown = false;
            ClearLink();
            return;
        }

        // A press that starts over UI is ignored.
        if (H.IsPointerDown() && !mMouseDown && !H.IsPointerOverUIObject())
        {
            mMouseDown = true;
        }
        if (mMouseDown)
        {
            // While the press is held, the flower under the pointer is offered to the link every
            // frame, even when it is the same flower as before.
            Flower flower = GetFlowerAtScreenPos(H.PointerPosition);
            if (flower != null)
            {
                OnPointerOverFlower(flower);
            }
        }
        if (H.IsPointerUp() && mMouseDown)
        {
            mMouseDown = false;
            // A shorter link is just cleared on release and scores nothing.
            if (mLinkedFlowers.Count >= 3)
            {
                DoCombo();
            }
            ClearLink();
        }
    }

    void OnPointerOverFlower(Flower flower)
    {
        int count = mLinkedFlowers.Count;
        if (count == 0)
        {
            // The first flower only has to be linkable, and its colour becomes the link's colour.
            if (IsLinkable(flower))
            {
                mLinkedFlowers.Add(flower);
            }
        }
        else if (count >= 2 && mLinkedFlowers[count - 2] == flower)
        {
            // Dragging back onto the previous flower takes the last one off the link.
            mLinkedFlowers.RemoveAt(count - 1);
        }
        else if (!mLinkedFlowers.Contains(flower) && IsLinkable(flower) && flower.mColorType == mLinkedFlowers[0].mColorType && IsNeighbour(flower, mLinkedFlowers[count - 1]))
        {
            // A further flower must be new, linkable, of the first flower's colour and touching
            // the last one, diagonals included.
            mLinkedFlowers.Add(flower);
        }
        else
        {
            // The pointer is still on the last flower or on one that cannot join; nothing changed,
            // so the score display is left alone.
            return;
        }

        if (mLinkedFlowers.Count > 0)
        {
            // After backing up to the first flower the count is 1, so the display shows that one
            // flower's score.
            AddupScoreTextController.UpdateScore(GetLinkScore(), mLinkedFlowers[0].mColorType);
        }
    }

    void DoCombo()
    {
        EColorType colorType = mLinkedFlowers[0].mColorType;
        // The score is taken before removal; e.g. a link of numbers 1, 2 and 3 gives 60.
        int score = GetLinkScore();

        foreach (Flower flower in GetFlowersOfType(null))
        {
            // Clears the marks left by the previous combo, so only growth from this combo is
            // flagged.
            flower.NumberIncreased = false;
        }

        // The flowers around the removed ones: bubbles pop, same-coloured flowers grow by 1.
        HashSet<Flower> neighbours = new HashSet<Flower>();
        foreach (Flower linked in mLinkedFlowers)
        {
            // All linked cells are emptied before the neighbours are gathered, so no linked flower
            // counts as a neighbour, while their mRow and mCol stay readable.
            RemoveFlower(linked);
        }
        foreach (Flower linked in mLinkedFlowers)
        {
            for (int i = linked.mRow - 1; i <= linked.mRow + 1; i++)
            {
                for (int j = linked.mCol - 1; j <= linked.mCol + 1; j++)
                {
                    if (i >= 0 && i < m_BoardStage && j >= 0 && j < ColCount && mFlowerList[i][j] != null)
                    {
                        // The set keeps a flower that touches several linked flowers from growing
                        // more than once.
                        neighbours.Add(mFlowerList[i][j]);
                    }
                }
            }
        }

        int increasedCount = 0;
        foreach (Flower flower in neighbours)
        {
            if (flower.mMainType == EFlowerType.BubbleFlower)
            {
                // A bubble only turns normal and does not grow on this combo.
                flower.mMainType = EFlowerType.Normal;
            }
            else if (IsLinkable(flower) && flower.mColorType == colorType)
            {
                flower.mNumber++;
                flower.NumberIncreased = true;
                increasedCount++;
            }
            flower.UpdateView();
        }

        AddupScoreTextController.OnCombo(increasedCount, colorType);

        // Both callbacks receive the same colour and score.
        mAddScoreCallback(colorType, score, true);
        mFallFlowersCallback(colorType, score, true);
    }

    void ClearLink()
    {
        if (mLinkedFlowers.Count > 0)
        {
            mLinkedFlowers.Clear();
            // Runs only when a link existed, so the display is not reset every frame; the colour
            // passed here is a default.
            AddupScoreTextController.UpdateScore(0, EColorType.Red);
        }
    }

    int GetLinkScore()
    {
        int score = 0;
        foreach (Flower flower in mLinkedFlowers)
        {
            score += flower.mNumber * 10;
        }
        return score;
    }

    Flower GetFlowerAtScreenPos(Vector3 screenPos)
    {
        Vector3 localPos = Camera.main.ScreenToWorldPoint(screenPos) - transform.position;
        float x = localPos.x / m_CellSize;
        float y = localPos.y / m_CellSize;
        // Cell centres fall on whole numbers after dividing by the cell size, so rounding picks
        // the nearest cell; e.g. x 2.3 gives column 2 and is inside, while x 2.45 is 0.45 away and
        // returns null.
        int row = Mathf.RoundToInt(y);
        int col = Mathf.RoundToInt(x);
        // Only the inner part of a cell counts, so a diagonal drag does not catch the side cells.
        if (row < 0 || row >= m_BoardStage || col < 0 || col >= ColCount || Mathf.Abs(x - col) > 0.4f || Mathf.Abs(y - row) > 0.4f)
        {
            return null;
        }
        return mFlowerList[row][col];
    }

    /// <summary>
    /// A link of three is possible when a linkable flower has two linkable neighbours of its
    /// colour.
    /// </summary>
    bool HasLink()
    {
        List<Flower> flowers = GetFlowersOfType(null);
        foreach (Flower flower in flowers)
        {
            int count = 0;
            foreach (Flower other in flowers)
            {
                // Counts the same-coloured linkable neighbours of each flower by checking every
                // pair; two of them plus the centre flower make three.
                if (other != flower && IsLinkable(flower) && IsLinkable(other) && other.mColorType == flower.mColorType && IsNeighbour(flower, other))
                {
                    count++;
                }
            }
            if (count >= 2)
            {
                return true;
            }
        }
        return false;
    }

    static bool IsLinkable(Flower flower)
    {
        // Only Normal and SwitchFlower flowers join a link, and every other type blocks it.
        return flower.mMainType == EFlowerType.Normal || flower.mMainType == EFlowerType.SwitchFlower;
    }

    static bool IsNeighbour(Flower a, Flower b)
    {
        // Includes diagonals and counts a flower as its own neighbour, so callers exclude that
        // case.
        return Mathf.Abs(a.mRow - b.mRow) <= 1 && Mathf.Abs(a.mCol - b.mCol) <= 1;
    }

    static EColorType RandColor()
    {
        // The upper bound is exclusive for ints, which gives values 0 to 3.
        return (EColorType)Random.Range(0, 4);
    }

    /// <summary>
    /// Every flower on the board of that type; null gives all of them.
    /// </summary>
    List<Flower> GetFlowersOfType(EFlowerType? mainType)
    {
        List<Flower> flowers = new List<Flower>();
        foreach (List<Flower> row in mFlowerList)
        {
            foreach (Flower flower in row)
            {
                // Empty cells are skipped, so the list holds only flowers that exist.
                if (flower != null && (mainType == null || flower.mMainType == mainType))
                {
                    flowers.Add(flower);
                }
            }
        }
        return flowers;
    }

    Flower CreateFlower(int row, int col, EFlowerType mainType, EColorType colorType, int number, bool numberIncreased)
    {
        GameObject obj = new GameObject("Flower");
        // Parented to the board; the caller sets the world position.
        obj.transform.parent = transform;
        Flower flower = obj.AddComponent<Flower>();
        flower.mRow = row;
        flower.mCol = col;
        flower.Init(mainType, colorType, number, numberIncreased);
        // The cell is overwritten, and every caller passes a cell that is already empty.
        mFlowerList[row][col] = flower;
        return flower;
    }

    void ClearFlowers()
    {
        foreach (Flower flower in GetFlowersOfType(null))
        {
            Destroy(flower.gameObject);
        }
        // The grid is rebuilt as m_BoardStage rows of 6 nulls, so a changed m_BoardStage takes
        // effect here.
        mFlowerList.Clear();
        for (int i = 0; i < m_BoardStage; i++)
        {
            mFlowerList.Add(new List<Flower>(new Flower[ColCount]));
        }
    }

    /// <summary>
    /// Moves every flower toward its cell, then runs finishAction one frame or more later.
    /// </summary>
    IEnumerator _MoveFlowersProcess(System.Action finishAction)
    {
        // Counted before the first yield, so Update blocks input from the next frame on.
        mMovingCount++;
        bool moving = true;
        while (moving)
        {
            // Waits one frame before the first step, so finishAction never runs in the frame that
            // started the move.
            yield return null;
            moving = false;
            float step = MoveSpeed * Time.deltaTime;
            // Every flower is moved, not only those that changed cell, so several moves running at
            // once share the same work.
            foreach (Flower flower in GetFlowersOfType(null))
            {
                Vector3 dir = GetFlowerPos(flower.mRow, flower.mCol) - flower.transform.position;
                if (dir.magnitude <= step)
                {
                    // Snapping once the flower is within one step keeps it from overshooting its
                    // cell.
                    flower.transform.position = GetFlowerPos(flower.mRow, flower.mCol);
                }
                else
                {
                    flower.transform.position += dir.normalized * step;
                    moving = true;
                }
            }
        }
        // Decremented before finishAction, so a callback that starts another move counts that move
        // afresh.
        mMovingCount--;

        if (finishAction != null)
        {
            finishAction();
        }
    }
}
