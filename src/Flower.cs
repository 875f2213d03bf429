using UnityEngine;

/// <summary>
/// One cell of the board. Placeholder art: a TextMesh with the number in the flower's colour.
/// </summary>
public class Flower : MonoBehaviour
{
    [HideInInspector]
    public EFlowerType mMainType;
    [HideInInspector]
    public EColorType mColorType;
    [HideInInspector]
    public int mNumber = 1;

    // The cell the flower belongs to; it moves there over a few frames.
    [HideInInspector]
    public int mRow;
    [HideInInspector]
    public int mCol;

    public bool NumberIncreased { get; set; }

    private TextMesh mText;
    private GameObject mLadybug;

    public void Init(EFlowerType mainType, EColorType colorType, int number, bool numberIncreased)
    {
        mMainType = mainType;
        mColorType = colorType;
        mNumber = number;
        NumberIncreased = numberIncreased;
        mText = gameObject.AddComponent<TextMesh>();
        if (mainType == EFlowerType.LadyBugFlower)
        {
            ChangeFromNormalToLadyBugFlower(new GameObject("Ladybug"));
        }
        UpdateView();
    }

    public void UpdateView()
    {
        mText.text = mMainType == EFlowerType.Stone ? "#" : mNumber.ToString();
        mText.color = Board.GetColorValue(mColorType);
    }

    public GameObject ChangeFromLadybugFlowerToNormal()
    {
        GameObject ladybug = mLadybug;
        mLadybug = null;
        mMainType = EFlowerType.Normal;
        return ladybug;
    }

    public void ChangeFromNormalToLadyBugFlower(GameObject ladybug)
    {
        mLadybug = ladybug;
        mLadybug.transform.parent = transform;
        mLadybug.transform.localPosition = Vector3.zero;
        mMainType = EFlowerType.LadyBugFlower;
    }
}
