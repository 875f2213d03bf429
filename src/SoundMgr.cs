using UnityEngine;

/// <summary>
/// Sound effects by name. There is no audio device here, so a sound is only logged.
/// </summary>
public class SoundMgr : MonoBehaviour
{
    public static void PlaySoundEffect(string name, float volume = 1.0f)
    {
        Debug.Log("Sound: " + name);
    }
}
