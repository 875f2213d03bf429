/*
 * Plays the opening scene: the girl walks to her mark and looks up. After 1.3 s the "Intro1" guide
 * is shown. Half a second after the guide finishes, the "Award" scene loads. The skip button jumps
 * there at once.
 */
using UnityEngine;

public class IntroMgr : MonoBehaviour {

	public GirlController m_Girl;
	public GameObject m_GirlStandPos;

	// Use this for initialization
	void Start () {
        
        Vector3[] walkPath = { m_GirlStandPos.transform.position };
        m_Girl.WalkToPos(walkPath, ()=> {
            m_Girl.LookUp();
            // Invoke finds StartIntro by name, so the method must keep that name.
            Invoke("StartIntro", 1.3f);

        }, 1.1f);

    }


    void GotoNextScene() {
        SceneLoader.LoadScene("Award");
    }

    void StartIntro()
    {

        GuideMgr.ShowGuide("Intro1", () => {

            EventMgr.DelayAction(() => {
                GotoNextScene();

            }, 0.5f) ;

        });
    }

 

    public void OnSkipButton() {

        GotoNextScene();
    }
}
