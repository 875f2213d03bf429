/*
 * Toggles an item button and plays an unlock effect when it turns usable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemIcon : MonoBehaviour
{

	public Button m_Button;

	// Use this for initialization
	void Start ()
	{
	
	}

	public void SetAvailable (bool available)
	{

		//创建按钮解锁特效
		if (!m_Button.interactable && available) {

			// Spawned one unit nearer on z and destroyed after 1 s.
			GameObject effectObj = EffectCreator.CreateEffect ("ItemButtonEnable", m_Button.transform.position + new Vector3 (0, 0, -1));
			Destroy (effectObj, 1);

		}


		m_Button.interactable = available;
	}
}
