/*
 * Makes a button replay its effect image on every click. The image starts hidden, and each click
 * turns it off and on again, which restarts whatever plays when it is enabled. No listener is
 * added if the object has no Button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BottomButtonEffect : MonoBehaviour {

    public GameObject m_EffectImageObject = null;

	void Start () {
        m_EffectImageObject.SetActive(false);

        Button btn = this.GetComponent<Button>();
        if(btn != null)
        {
            btn.onClick.AddListener(() => 
            {
                m_EffectImageObject.SetActive(false);
                m_EffectImageObject.SetActive(true);
            });
        }

	}
}
