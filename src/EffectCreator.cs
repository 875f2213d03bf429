using UnityEngine;

public class EffectCreator
{
    /// <summary>
    /// A copy of the prefab "Effects/name", or null when there is none.
    /// </summary>
    public static GameObject CreateEffect(string name)
    {
        GameObject prefab = Resources.Load<GameObject>("Effects/" + name);
        if (prefab == null)
            return null;

        return Object.Instantiate(prefab);
    }

    public static GameObject CreateEffect(string name, Vector3 position)
    {
        GameObject effect = CreateEffect(name);
        if (effect != null)
        {
            effect.transform.position = position;
        }
        return effect;
    }
}
