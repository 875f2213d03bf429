/*
 * Shows the running score and combo praise text for the active board. It uses a static instance
 * that exists only while the component is enabled. UpdateScore and OnCombo are static and do
 * nothing while no instance is enabled. OnCombo picks a praise string by combo size, colours it
 * with the board colour and hides it after one second. For a positive count it also spawns a
 * short-lived effect in the matching colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddupScoreTextController : MonoBehaviour {
    public Text m_ScoreNumberText = null;
    public Text m_ComplimentText = null;
    public Animation m_Animation = null;

    private static AddupScoreTextController mInstance = null;

	void Start () {
        m_ComplimentText.gameObject.SetActive(false);
        m_ScoreNumberText.text = string.Empty;
	}

    void OnEnable()
    {
        mInstance = this;
    }

    void OnDisable()
    {
        mInstance = null;
    }

    /// <summary>
    /// A score of zero or below clears the number without playing the jump animation, and the
    /// number keeps its last colour.
    /// </summary>
    public static void UpdateScore(int score, EColorType colorType)
    {
        if (mInstance == null)
            return;

        if(score <= 0)
        {
            mInstance.m_ScoreNumberText.text = string.Empty;
        }
        else
        {
            mInstance.m_ScoreNumberText.text = score.ToString();
            mInstance.m_ScoreNumberText.color = Board.GetColorValue(colorType);
            mInstance.m_Animation.Play("AddupScoreJump");
        }
    }

    public static void OnCombo(int increasedCount, EColorType colorType)
    {
        if (mInstance == null)
            return;

        mInstance.m_ScoreNumberText.text = string.Empty;
        mInstance.m_ComplimentText.text = string.Empty;
        
        // A count of 3 gives Compliment1, 4 or 5 gives Compliment2, and 6 or more gives
        // Compliment3. Any count below 3 leaves the praise text empty.
        if (increasedCount == 3)
        {
            mInstance.m_ComplimentText.text = StaticData.StringMgr.Get("Compliment1");
        }
        else if (increasedCount >= 4 && increasedCount < 6)
        {
            mInstance.m_ComplimentText.text = StaticData.StringMgr.Get("Compliment2");
        }
        else if (increasedCount >= 6)
        {
            mInstance.m_ComplimentText.text = StaticData.StringMgr.Get("Compliment3");
        }

        mInstance.m_ComplimentText.color = Board.GetColorValue(colorType);

        // CancelInvoke drops any pending HideComplimentText, so a new combo gets its full second
        // on screen. Turning the object off and on again restarts whatever plays when it is
        // enabled.
        mInstance.CancelInvoke();
        mInstance.m_ComplimentText.gameObject.SetActive(false);
        mInstance.m_ComplimentText.gameObject.SetActive(true);
        mInstance.Invoke("HideComplimentText", 1.0f);

		// Only Blue, Red, Green and Yellow have an effect, and any other colour spawns nothing.
		// Each effect is destroyed after one second.
		if(increasedCount > 0)
		{
            GameObject effectObj = null;
			if(colorType == EColorType.Blue)
			{
				effectObj = EffectCreator.CreateEffect("ComboBlue", mInstance.m_ComplimentText.transform.position);
			}
			else if(colorType == EColorType.Red)
			{
				effectObj = EffectCreator.CreateEffect("ComboRed", mInstance.m_ComplimentText.transform.position);
			}
			else if(colorType == EColorType.Green)
			{
				effectObj = EffectCreator.CreateEffect("ComboGreen", mInstance.m_ComplimentText.transform.position);
			}
			else if(colorType == EColorType.Yellow)
			{
				effectObj = EffectCreator.CreateEffect("ComboYellow", mInstance.m_ComplimentText.transform.position);
			}
			if(effectObj != null)
			{
                Destroy(effectObj, 1.0f);
			}
		}
    }

    void HideComplimentText()
    {
        m_ComplimentText.gameObject.SetActive(false);
    }
}
