/*
 * Each handler writes or clears PlayerPrefs keys and then reloads the Menu scene, so the choice
 * reaches the next scene through PlayerPrefs. A LoadLevel value holds a chapter scene and a level
 * scene joined by a comma, the form LevelManager.Start splits to load that level straight away.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameStart : MonoBehaviour {
    /// <summary>
    /// Avcon splash triggered by button objects on the menu level start machine.
    /// </summary>
    public void AvconSplash() {
        PlayerPrefs.SetInt("SplashDisplayed", 2);
        PlayerPrefs.DeleteKey("LoadLevel");
        SceneManager.LoadScene("Menu");
    }

    public void AvconStart() {
        string startLevel = "Chapter00,Tutorial";
        PlayerPrefs.SetString("LoadLevel", startLevel);
        SceneManager.LoadScene("Menu");
    }

    public void TutorialStart() {
        string startLevel = "Chapter00,TutorialMain";
        PlayerPrefs.SetString("LoadLevel", startLevel);
        SceneManager.LoadScene("Menu");
    }

    public void Begin() {
        PlayerPrefs.DeleteKey("SplashDisplayed");
        PlayerPrefs.DeleteKey("LoadLevel");
        SceneManager.LoadScene("Menu");
    }
}
