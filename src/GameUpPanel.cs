/*
 * Top game panel that mirrors GameLogic's shared state: remaining moves, total score and four
 * per-colour scores. Moves update on the "MoveChanged" event and show a short highlight copy when
 * the count is low and drops. The scores are not event-driven: one coroutine per value polls
 * GameLogic every frame and animates the shown number toward the real one, dimming a colour score
 * that is zero. The panel also toggles a timed colour-score tip and opens the achievement page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameUpPanel : MonoBehaviour
{
    /// <summary>
    /// Set while the panel is enabled and cleared on disable, so it is null whenever the panel is
    /// inactive.
    /// </summary>
    public static GameUpPanel mInstance = null;

    public Text m_CurScore;

    public Text m_MovesText;
    public Text m_MovesTextCopy;

    public Text m_RedScoreText;
    public Image m_RedScoreTextBg;
    public Text m_BlueScoreText;
    public Image m_BlueScoreTextBg;
    public Text m_YellowScoreText;
    public Image m_YellowScoreTextBg;
    public Text m_GreenScoreText;
    public Image m_GreenScoreTextBg;

    public GameObject m_ColorScoreTipObj;

    // Use this for initialization
    void Start()
    {
        this.m_MovesTextCopy.gameObject.SetActive(false);
        this.m_ColorScoreTipObj.SetActive(false);
    }

    void OnEnable()
    {
        GameUpPanel.mInstance = this;

        UpdateMoveText();
        EventMgr.AddEventHandler("MoveChanged", UpdateMoveText);

        Invoke("StartUpdate", 0.01f);
        // Each score coroutine waits for GameLogic's instance, then loops until the panel is
        // disabled, which stops all of them.
        StartCoroutine(UpdateScore());
        StartCoroutine(UpdateColoredScore(EColorType.Blue));
        StartCoroutine(UpdateColoredScore(EColorType.Red));
        StartCoroutine(UpdateColoredScore(EColorType.Yellow));
        StartCoroutine(UpdateColoredScore(EColorType.Green));
    }

    void OnDisable()
    {
        GameUpPanel.mInstance = null;
        EventMgr.RemoveEventHandler("MoveChanged", UpdateMoveText);

        this.StopAllCoroutines();
    }

    void StartUpdate()
    {
    }

    void UpdateMoveText(object p = null)
    {
        if (GameLogic.mInstance != null)
        {
            // Keeps the number shown before this update; 100 is the fallback when the text does
            // not parse, and it counts as a drop for any count of five or fewer.
            int moveTextValue = 100;
            try
            {
                moveTextValue = int.Parse(m_MovesText.text);
            }
            catch (System.Exception)
            {
            }
            this.m_MovesText.text = GameLogic.mInstance.mLeftMoves.ToString();    
            this.m_MovesTextCopy.text = this.m_MovesText.text;

            this.m_MovesTextCopy.gameObject.SetActive(false);

            // The copy pulses for 0.8 seconds only when moves are at five or fewer and have
            // dropped, for example from 6 shown to 5; an unchanged or rising count does not
            // trigger it.
            if(GameLogic.mInstance.mLeftMoves <=5)
            {
                if( moveTextValue > GameLogic.mInstance.mLeftMoves)
                {
                    StartCoroutine(InflateMoveTextAnim());
                }
            }            
        }
    }

    IEnumerator InflateMoveTextAnim()
    {
        this.m_MovesTextCopy.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.8f);
        this.m_MovesTextCopy.gameObject.SetActive(false);
    }

    IEnumerator UpdateScore()
    {
        while (GameLogic.mInstance == null)
        {
            yield return null;
        }

        this.m_CurScore.text = GameLogic.mInstance.mScore.ToString();
        float displayScore = GameLogic.mInstance.mScore;
        float speed = 100f;
        float addUpScore = float.NaN;
        while (true)
        {
            if(Mathf.Abs(GameLogic.mInstance.mScore - displayScore) >= 1)
            {
                addUpScore = GameLogic.mInstance.mScore - displayScore;

                // The display never trails the real score by more than 50: a jump from 0 to 200
                // first snaps the display to 150.
                const float maxDisplayLag = 50;

                if (addUpScore > maxDisplayLag)
                {
                    displayScore = GameLogic.mInstance.mScore - maxDisplayLag;
                    addUpScore = GameLogic.mInstance.mScore - displayScore;
                }
                else if(addUpScore < -maxDisplayLag)
                {
                    displayScore = GameLogic.mInstance.mScore + maxDisplayLag;
                    addUpScore = GameLogic.mInstance.mScore - displayScore;
                }

                // dir is +1 or -1; the gap here is at least 1, so the division never hits zero.
                float dir = addUpScore / Mathf.Abs(addUpScore);

                // After the clamp addUpScore lies between -50 and 50, so the rate works out to 100
                // points per second, and the catch-up from 150 to 200 takes about half a second.
                float nxtDisplayScore = displayScore + dir * Time.deltaTime * Mathf.Max(speed, addUpScore);

                // The text changes only when the integer part changes, and the step is clamped to
                // the target so it never overshoots.
                if ((int)nxtDisplayScore != (int)displayScore)
                {
                    if (dir > 0 && nxtDisplayScore > GameLogic.mInstance.mScore)
                    {
                        nxtDisplayScore = GameLogic.mInstance.mScore;
                    }
                    else if (dir < 0 && nxtDisplayScore < GameLogic.mInstance.mScore)
                    {
                        nxtDisplayScore = GameLogic.mInstance.mScore;
                    }
                    this.m_CurScore.text = ((int)nxtDisplayScore).ToString();
                }
                displayScore = nxtDisplayScore;
            }
            else if ((int)displayScore != GameLogic.mInstance.mScore)
            {
                // Closes a gap under 1 whose integer part still differs, landing exactly on the
                // score.
                displayScore = GameLogic.mInstance.mScore;
                this.m_CurScore.text = GameLogic.mInstance.mScore.ToString();
            }

            yield return null;
        }
    }

    IEnumerator UpdateColoredScore(EColorType color)
    {
        while (GameLogic.mInstance == null)
        {
            yield return null;
        }

        Text coloredText = null;
        Image textBg = null;

        switch (color)
        {
            case EColorType.Red:
                coloredText = this.m_RedScoreText;
                textBg = this.m_RedScoreTextBg;
                break;
            case EColorType.Blue:
                coloredText = this.m_BlueScoreText;
                textBg = this.m_BlueScoreTextBg;
                break;
            case EColorType.Yellow:
                coloredText = this.m_YellowScoreText;
                textBg = this.m_YellowScoreTextBg;
                break;
            case EColorType.Green:
                coloredText = this.m_GreenScoreText;
                textBg = this.m_GreenScoreTextBg;
                break;
        }

        // A colour outside the four handled ones logs an error and ends this coroutine.
        if (coloredText == null)
        {
			Debug.LogError("GameUpPanel.UpdateColoredScore error ball type:" + color);
            yield break;
        }

        int initScore = GameLogic.GetColoredScore(color);
        coloredText.text = initScore.ToString();
        float displayScore = initScore;

        while (true)
        {
            if (Mathf.Abs(GameLogic.GetColoredScore(color) - displayScore) >= 1)
            {
                float curScore = GameLogic.GetColoredScore(color);
                float addUpScore = curScore - displayScore;

                float dir = addUpScore / Mathf.Abs(addUpScore);

                // Unlike the total score there is no lag cap; the rate is 50 per second or five
                // times the gap, whichever is larger, and doubles when rising, so a gap of +20
                // gives 200 per second and -20 gives 100.
                float speed = Mathf.Max(50, 5 * Mathf.Abs(addUpScore));

                if(dir > 0)
                {
                    speed *= 2;
                }


                float nxtDisplayScore = displayScore + dir * Time.deltaTime * speed;

                if ((int)nxtDisplayScore != (int)displayScore)
                {
                    if (dir > 0 && nxtDisplayScore > curScore)
                    {
                        nxtDisplayScore = curScore;
                    }
                    else if (dir < 0 && nxtDisplayScore < curScore)
                    {
                        nxtDisplayScore = curScore;
                    }
                    coloredText.text = ((int)nxtDisplayScore).ToString();
                }
                displayScore = nxtDisplayScore;
            }
            else if ((int)displayScore != GameLogic.GetColoredScore(color))
            {
                displayScore = GameLogic.GetColoredScore(color);
                coloredText.text = ((int)displayScore).ToString();
            }
            else if(displayScore > 0 && displayScore < 1)
            {
                // A fractional display below 1 while the score is 0 is snapped to zero so the
                // dimmed look below applies.
                displayScore = 0;
                coloredText.text = "0"; //重新update一遍 满足分数为0时灰色
            }

            // A zero score is drawn at half opacity on both text and background, and any other
            // value at full opacity; this is set every frame.
            if (displayScore == 0)
            {
                var col = coloredText.color;
                col.a = 0.5f;
                coloredText.color = col;

                col = textBg.color;
                col.a = 0.5f;
                textBg.color = col;
            }
            else
            {
                var col = coloredText.color;
                col.a = 1f;
                coloredText.color = col;

                col = textBg.color;
                col.a = 1f;
                textBg.color = col;
            }

            yield return null;
        }
    }

    public void OnColoredScoreClicked()
    {
        // A second click hides the tip; each showing restarts the 2.5 second auto-hide timer,
        // since CancelInvoke drops any pending hide.
        if (this.m_ColorScoreTipObj.activeInHierarchy)
        {
            this.m_ColorScoreTipObj.SetActive(false);
        }
        else
        {
            this.m_ColorScoreTipObj.SetActive(true);
            CancelInvoke("HideColoredScoreTip");
            Invoke("HideColoredScoreTip", 2.5f);
        }
    }

    void HideColoredScoreTip()
    {
        this.m_ColorScoreTipObj.SetActive(false);
    }


    public void OnAchievementButton()
    {
        AchievementMgr.ShowAchievementPage();
    }
}
