/*
 * Wipes all saved PlayerPrefs on startup, then loads build-index scene 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ClearPlayerPrefs : MonoBehaviour
{
    private void Awake() {
        PlayerPrefs.DeleteAll();
        SceneManager.LoadScene(1);
    }
}
