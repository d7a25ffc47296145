/*
 * Starts the game from a boot scene. Begin keeps this object across scene loads and deletes the
 * splash and pending-level keys, so the menu reads them as 0 and shows its normal splash. It then
 * loads the menu and caps the frame rate at 30. Update keeps the screen matched to whichever
 * landscape way the device is held.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerPrefsManager : MonoBehaviour
{
    public void Begin()
    {
        DontDestroyOnLoad(this);
        PlayerPrefs.DeleteKey("SplashDisplayed");
        PlayerPrefs.DeleteKey("LoadLevel");
        SceneManager.LoadScene("Menu");
        Application.targetFrameRate = 30;
    }

    private void Update()
    {
        // Change correct orientation if device flipped
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight)
        {
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }
    }
}
