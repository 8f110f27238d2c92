/*
 * Keeps the first instance alive across scene loads and destroys every later copy's GameObject.
 */
using UnityEngine;

public class Singletons : MonoBehaviour
{
    public static Singletons Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
