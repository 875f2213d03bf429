/*
 * Two-page lose screen. Enabling it opens page 1 with the current level and stage progress. Its
 * rechallenge button moves to page 2, which shows the final score, the high score and the
 * accumulated per-colour scores, and page 2's own rechallenge button reloads the Game scene.
 * Revival comes either from a rewarded ad or from the "IAPRevivalSucc" event: the visible page
 * first plays its close animation, then GameLogic revives and the "AdRevive" achievement is
 * activated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoseUI : MonoBehaviour
{
    public GameObject m_Page1;
    public UnityEngine.UI.Image m_P1_BgMask;
    public UnityEngine.UI.Text m_P1_LevelText;
    public StageProgressController m_P1_LevelProgress;

    public GameObject m_Page2;
    public UnityEngine.UI.Image m_P2_BgMask;
    public UnityEngine.UI.Text m_P2_LevelText;
    public UnityEngine.UI.Text m_P2_ScoreText;
    public UnityEngine.UI.Text m_P2_HighScoreText;
    public UnityEngine.UI.Text m_P2_ScoreTextYellow;
    public UnityEngine.UI.Text m_P2_ScoreTextRed;
    public UnityEngine.UI.Text m_P2_ScoreTextGreen;
    public UnityEngine.UI.Text m_P2_ScoreTextBlue;


    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        OpenPage1();
        EventMgr.AddEventHandler("IAPRevivalSucc", OnPayRevivalSuccess);
    }

    void OnDisable()
    {
        EventMgr.RemoveEventHandler("IAPRevivalSucc", OnPayRevivalSuccess);
    }

    void OpenPage1()
    {
        // Both pages are turned off before page 1 is turned on, so page 1 is freshly activated
        // even if it was already active.
        m_Page1.SetActive(false);
        m_Page2.SetActive(false);

        m_Page1.SetActive(true);
        int curLevel = GameLogic.mInstance.mCurLevel;
        m_P1_LevelText.text = curLevel.ToString();
        m_P1_LevelProgress.SetCurLevel(curLevel);

        Invoke("UpdateAdRevivalBtnState", 1.0f);
    }

    void UpdateAdRevivalBtnState()
    {
    }

    void OpenPage2()
    {
        // Stopping earlier coroutines keeps a pending close from a previous action from firing its
        // callback after this one.
        StopAllCoroutines();
        StartCoroutine(_ClosePage1Process(delegate
        {
            m_Page1.SetActive(false);
            m_Page2.SetActive(false);
            m_Page2.SetActive(true);
        }));

        // The score texts are filled at once, while page 2 becomes visible only after page 1's
        // close animation ends.
        this.m_P2_ScoreText.text = GameLogic.mInstance.mScore.ToString();
        this.m_P2_HighScoreText.text = GlobalData.HighScore.ToString();
        this.m_P2_ScoreTextRed.text = GameLogic.mInstance.mRedAddupScore.ToString();
        this.m_P2_ScoreTextBlue.text = GameLogic.mInstance.mBlueAddupScore.ToString();
        this.m_P2_ScoreTextGreen.text = GameLogic.mInstance.mGreenAddupScore.ToString();
        this.m_P2_ScoreTextYellow.text = GameLogic.mInstance.mYellowAddupScore.ToString();
    }

    IEnumerator _ClosePage1Process(System.Action finishAction)
    {
        // The wait matches the close animation only when page 1 is visible; otherwise the callback
        // runs in the same frame.
        if (m_Page1.activeInHierarchy == true)
        {
            m_Page1.GetComponent<Animation>().Play("GameLosePage1Close");
            yield return new WaitForSeconds(1.3f);
        }

        if (finishAction != null)
        {
            finishAction();
        }
    }

    /// <summary>
    /// Same pattern as page 1, with a 0.95 second wait for its close animation.
    /// </summary>
    IEnumerator _ClosePage2Process(System.Action finishAction)
    {
        if (m_Page2.activeInHierarchy == true)
        {
            m_Page2.GetComponent<Animation>().Play("GameLosePage2Close");
            yield return new WaitForSeconds(0.95f);
        }
        
        if (finishAction != null)
        {
            finishAction();
        }
    }

    //show gameover2
    public void OnRechallengeBtnOnPage1()
    {
        OpenPage2();
    }

    //retry button on gameover2
    public void OnRechallengeBtnOnPage2()
    {
        StartCoroutine(_ClosePage2Process(delegate
        {
            SceneLoader.LoadScene("Game", string.Empty);
        }));
    }

    //callback
    public void OnPayRevivalSuccess(object param)
    {
        // Whichever page is showing closes first; if neither is showing, revival happens at once.
        StopAllCoroutines();

        if (m_Page1.activeInHierarchy == true)
        {
            StartCoroutine(_ClosePage1Process(delegate
            {
                Revival();
            }));
        }
        else if (m_Page2.activeInHierarchy == true)
        {
            StartCoroutine(_ClosePage2Process(delegate
            {
                Revival();
            }));
        }
        else
        {
            Revival();
        }
    }

    public void OnWatchRevivalBtn()
    {
        StopAllCoroutines();

        // The visible page decides which close runs after the ad reward; with neither page active,
        // no ad is requested.
        if (m_Page1.activeInHierarchy == true)
        {
            AdManager.ShowAwardedAd(delegate
            {
                StartCoroutine(_ClosePage1Process(delegate
                {
                    Revival();
                }));
            }, null, "LoseUIRevival");
        }
        else if (m_Page2.activeInHierarchy == true)
        {
            AdManager.ShowAwardedAd(delegate
            {
                StartCoroutine(_ClosePage2Process(delegate
                {
                    Revival();
                }));
            }, null, "LoseUIRevival");
        }
    }

    void Revival()
    {
        GameLogic.mInstance.Revive();

        AchievementMgr.ActiveAchievement("AdRevive");
    }
}
