/*
 * Gathers the scene references for the HUD, the pause menu and the current level in one component.
 * It also supplies the scene-level actions: leaving for the menu scene, queuing a level through
 * the LoadLevel pref before doing so, and toggling the pause menu.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Greyman;

public class CoreReference : MonoBehaviour
{
    public GameObject Player;
    public GameObject Menu;
    public TMP_Text ObjectiveDescriptionText, ObjectiveCompletionText;
    [HideInInspector]
    public LevelController CurrentLevelController;
    public OffScreenIndicator OffScreenIndicator;
    public Color ObjectiveColourNormal, ObjectiveColourComplete, ObjectiveColourFailed;
    public EndScreen EndScreen;
    public Image FCSButton, GrappleButton;
    public FuelIndicator FuelIndicator;
    public Transform UIHolder;
    public bool MenuOpen;
    public Sprite FCSOn, FCSOff, GrappleOn, GrappleOff;

    public Controls UIControls;

    /// <summary>
    /// Serializable so the control-hint objects can be set as a group in the Inspector.
    /// </summary>
    [System.Serializable]
    public class Controls
    {
        public GameObject Thrusters;
        public GameObject Turning;
        public GameObject FCS;
        public GameObject Grapple;
    }
    
    public void ReturnToLevelSelect()
    {
        SceneManager.LoadScene("menu");
    }

    public void RestartLevel()
    {
        // Mark level to be loaded when returning to the menu
        var levelString = CurrentLevelController.LevelSo.ChapterSceneName + "," + CurrentLevelController.LevelSo.LevelSceneName;
        // The pref holds the chapter and level scene names joined by a comma, as in
        // "Chapter00,CH00LVL01". CurrentLevelController must be set before this call, or reading
        // LevelSo throws.
        PlayerPrefs.SetString("LoadLevel", levelString);
        
        ReturnToLevelSelect();
    }

    public void LoadAvcon()
    {
        // Queues one fixed level in the same "chapter,level" format that RestartLevel uses.
        var levelString = "Chapter00" + "," + "CH00LVL01";
        PlayerPrefs.SetString("LoadLevel", levelString);
        ReturnToLevelSelect();
    }

    /// <summary>
    /// Opening hides every direct child of UIHolder and closing shows every one, whatever each
    /// child's state was before.
    /// </summary>
    public void ToggleMenu(bool open)
    {
        foreach (Transform ui in UIHolder)
        {
            ui.gameObject.SetActive(!open);
        }

        MenuOpen = open;
        Menu.SetActive(open);
    }
}
