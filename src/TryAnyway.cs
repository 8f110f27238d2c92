/*
 * Hides its own object and loads the scene at build index 8.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TryAnyway : MonoBehaviour
{
    

    public void LoadStartScene()
    {
        gameObject.SetActive(false);
        SceneManager.LoadScene(8);
    }
}
