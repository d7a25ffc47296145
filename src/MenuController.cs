/*
 * Runs the main menu. On start it seeds first-run progress, picks the splash or level screen from
 * the SplashDisplayed pref, and builds one holder per chapter with one button per level. Each
 * level's progress is an int pref keyed by its scene name: 0 or missing means locked, 1 means
 * completed and unlocks the next level, and 3 means unlocked. Splash buttons either tween to the
 * level or Avcon screen or hand over to the tutorial. UnlockAllLevels rebuilds the menu, and
 * ResetData wipes the prefs and reloads the scene.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public class MenuController : MonoBehaviour
{
    public GameObject SplashScreen;
    public GameObject LevelScreen;
    public GameObject AvconScreen;
    public GameObject MenuCamera;
    public GameObject CameraPos2;
    public GameObject LevelButtonPrefab;
    public GameObject ChapterHolderPrefab;
    public Transform ChaptersHolder;
    public Sprite FinishedLevelSprite;
    public LevelManager LevelManager;
    public LevelDetails LevelDetails;
    public GameObject SplashButtonNormal;
    public GameObject SplashButtonAvcon;

    private void Start()
    {
        // GetInt returns 0 for a missing key, so this runs on the first launch and again after the
        // prefs are cleared. Either time it unlocks the first level of the first chapter.
        if (PlayerPrefs.GetInt("NotFirstRun") == 0)
        {
            PlayerPrefs.SetInt("NotFirstRun", 1);
            PlayerPrefs.SetInt(LevelManager.Chapters[0].Levels[0].LevelSceneName, 3);
        }

        // SplashDisplayed 1 skips the splash and places the camera in its second pose. 0 shows the
        // normal splash button and 2 shows the Avcon one. Any other value leaves the screens as
        // the scene set them.
        if (PlayerPrefs.GetInt("SplashDisplayed") == 1)
        {
            MenuCamera.transform.rotation = CameraPos2.transform.rotation;
            LevelScreen.SetActive(true);
            SplashScreen.SetActive(false);
        }

        if (PlayerPrefs.GetInt("SplashDisplayed") == 0)
        {
            LevelScreen.GetComponent<CanvasGroup>().alpha = 0;
            SplashScreen.SetActive(true);
            SplashButtonNormal.SetActive(true);
        }

        if (PlayerPrefs.GetInt("SplashDisplayed") == 2)
        {
            LevelScreen.GetComponent<CanvasGroup>().alpha = 0;
            SplashScreen.SetActive(true);
            SplashButtonAvcon.SetActive(true);
        }

        // Build chapters and levels
        for (int chapters = 0; chapters < LevelManager.Chapters.Length; chapters++)
        {
            // Spawn chapter holder
            LevelHolder levelHolder =
                Instantiate(ChapterHolderPrefab, ChaptersHolder).GetComponent<LevelHolder>();

            levelHolder.Title.SetText(LevelManager.Chapters[chapters].Name);

            for (int levels = 0; levels < LevelManager.Chapters[chapters].Levels.Length; levels++)
            {
                // Spawn level button
                LevelButton levelButton =
                    Instantiate(LevelButtonPrefab, levelHolder.transform).GetComponent<LevelButton>();
                
                levelButton.Text.SetText(LevelManager.Chapters[chapters].Levels[levels].Name);

                // Save Data

                if (PlayerPrefs.GetInt(LevelManager.Chapters[chapters].Levels[levels].LevelSceneName) == 1)
                {
                    // Unlock next level
                    int chapNum = chapters;
                    // The next level wraps into the next chapter. For example, finishing level 2
                    // of a three-level chapter 0 makes levelNum 3, which equals Length, so it
                    // becomes level 0 of chapter 1. After the last chapter, chapNum equals
                    // Chapters.Length and nothing unlocks.
                    int levelNum = levels + 1;

                    if (levelNum == LevelManager.Chapters[chapters].Levels.Length)
                    {
                        levelNum = 0;
                        chapNum++;
                    }

                    // The next level is written only when it is not already completed, so a 1 is
                    // never downgraded to 3. This step assumes the next chapter has at least one
                    // level.
                    if (chapNum < LevelManager.Chapters.Length &&
                        PlayerPrefs.GetInt(LevelManager.Chapters[chapNum].Levels[levelNum]
                            .LevelSceneName) != 1)
                    {
                        PlayerPrefs.SetInt(LevelManager.Chapters[chapNum].Levels[levelNum]
                            .LevelSceneName, 3);
                    }
                }

                // This reads the value after earlier buttons' unlock steps have run, so a level
                // unlocked by its predecessor in this same pass shows as open.
                if (PlayerPrefs.GetInt(LevelManager.Chapters[chapters].Levels[levels].LevelSceneName) == 0)
                {
                    // Lock the level
                    levelButton.Button.interactable = false;
                    levelButton.Text.color = Color.gray;
                    levelButton.Text.SetText("???");
                }

                // A C# for loop has one shared loop variable, so each click handler needs its own
                // copies. Capturing chapters and levels directly would give every button the
                // values from the end of the loop.
                int chapterNum = chapters;
                int levelNum2 = levels;

                levelButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    LevelDetails.SwitchDetails(chapterNum, levelNum2);
                });
            }
        }
    }

    public void SplashContinue()
    {
        // The Avcon path skips the tutorial check. Every path stores 1, so the next menu load
        // skips the splash.
        bool avcon = PlayerPrefs.GetInt("SplashDisplayed") == 2;
        if (avcon)
        {
            StartCoroutine(SplashTransition(true));
        }
        else
        {
            // While TutorialMain is missing or 0, the tutorial starts instead of the screen
            // transition.
            if (PlayerPrefs.GetInt("TutorialMain") > 0)
            {
                StartCoroutine(SplashTransition(false));
            }
            else
            {
                GetComponent<GameStart>().TutorialStart();
                PlayerPrefs.SetInt("SplashDisplayed", 1);
                return;
            }
        }
        PlayerPrefs.SetInt("SplashDisplayed", 1);
    }

    IEnumerator SplashTransition(bool avcon)
    {
        // The camera turns for 2 s while the splash fades in 0.5 s. The target screen then fades
        // in from 1.5 s to 2 s, so it finishes as the turn does.
        LeanTween.rotateX(MenuCamera, 330, 2f).setEaseInOutQuad();
        LeanTween.alphaCanvas(SplashScreen.GetComponent<CanvasGroup>(), 0, 0.5f);
        yield return new WaitForSeconds(1.5f);
        SplashScreen.SetActive(false);
        if (avcon)
        {
            AvconScreen.SetActive(true);
            LeanTween.alphaCanvas(AvconScreen.GetComponent<CanvasGroup>(), 1, 0.5f);
        }
        else
        {
            LevelScreen.SetActive(true);
            LeanTween.alphaCanvas(LevelScreen.GetComponent<CanvasGroup>(), 1, 0.5f);
        }
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Sets every level that is not completed to 3, destroys the built chapter holders, and runs
    /// Start again to rebuild them. Start also reapplies its first-run and splash logic.
    /// </summary>
    public void UnlockAllLevels()
    {
        for (int chapters = 0; chapters < LevelManager.Chapters.Length; chapters++)
        {
            for (int levels = 0; levels < LevelManager.Chapters[chapters].Levels.Length; levels++)
            {
                // A completed level keeps its 1, as in Start.
                if (PlayerPrefs.GetInt(LevelManager.Chapters[chapters].Levels[levels].LevelSceneName) != 1)
                {
                    PlayerPrefs.SetInt(LevelManager.Chapters[chapters].Levels[levels].LevelSceneName, 3);
                }
            }
        }
        
        foreach (Transform chapter in ChaptersHolder)
        {
            Destroy(chapter.gameObject);
        }
        
        Start();
    }
    
    /// <summary>
    /// The Odin Button attribute shows this as an Inspector button. It wipes the prefs without
    /// reloading anything.
    /// </summary>
    [Button()]
    public void ClearPlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Counts ResetData calls. Reloading the scene creates a fresh component, so the count starts
    /// again at zero.
    /// </summary>
    private int _resetTaps = 0;

    public void ResetData()
    {
        _resetTaps++;
        if (_resetTaps >= 3)
        {
            ResetSaveData();
        }
    }

    /// <summary>
    /// Not named Reset, which Unity also calls in the editor when the component is added or reset
    /// in the Inspector.
    /// </summary>
    private void ResetSaveData()
    {
        PlayerPrefs.DeleteAll();
        // Reloading the current scene runs Start on empty prefs, which takes the first-run path
        // again.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
