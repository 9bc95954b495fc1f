/*
 * Keeps its GameObject alive across scene loads from Awake onward.
 */
using UnityEngine;

[System.Serializable]
public class DontDestroy : MonoBehaviour
{
    public virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
