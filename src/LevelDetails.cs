/*
 * Shows the chosen chapter and level by fading the details out, swapping their contents and fading
 * them back in. SwitchDetails ignores calls while a fade runs, so at most one Fade coroutine runs
 * at a time. The panel starts fully transparent and becomes visible on the first switch.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LevelDetails : MonoBehaviour {
    public LevelManager LevelManager;
    public TMP_Text     ChapterTitle;
    public TMP_Text     ChapterSubtitle;
    public TMP_Text     LevelName;
    public TMP_Text     LevelDescription;
    public Button       Launch;
    public GameObject   CompletedText;
    public Image        LevelImage;
    public Sprite       DefaultSprite;

    public float        FadeSpeed;
    public CanvasGroup  ContainerGroup;

    private CanvasGroup _canvasGroup;
    private bool        _canChange = true;

    void Awake() {
        _canvasGroup = GetComponent<CanvasGroup>();
        _canvasGroup.alpha = 0;
    }

    public void SwitchDetails(int chapter, int level) {
        if(_canChange == false) {
            return;
        }

        StartCoroutine(Fade(chapter, level));
    }

    private IEnumerator Fade(int chapter, int level) {
        // Cleared before the first wait and set again only after the fade-in, which blocks swaps
        // for about twice FadeSpeed.
        _canChange = false;
        LeanTween.alphaCanvas(ContainerGroup, 0, FadeSpeed);
        yield return new WaitForSeconds(FadeSpeed);
        ChangeDetails(chapter, level);

        LeanTween.alphaCanvas(ContainerGroup, 1, FadeSpeed);
        LeanTween.alphaCanvas(_canvasGroup, 1, FadeSpeed);
        yield return new WaitForSeconds(FadeSpeed);
        _canChange = true;
    }

    private void ChangeDetails(int chapter, int level) {
        ChapterTitle.SetText(LevelManager.Chapters[chapter].Name);
        ChapterSubtitle.SetText(LevelManager.Chapters[chapter].Description);

        LevelName.SetText(LevelManager.Chapters[chapter].Levels[level].Name);
        LevelDescription.SetText(LevelManager.Chapters[chapter].Levels[level].Description);

        // Clearing old listeners keeps one click from also loading levels that were shown earlier.
        // The lambda captures this chapter and level.
        Launch.onClick.RemoveAllListeners();
        Launch.onClick.AddListener(() => {
                LevelManager.LoadLevel(LevelManager.Chapters[chapter].SceneName,
                    LevelManager.Chapters[chapter].Levels[level].LevelSceneName);
            }
            );

        // A value of 1 under the level's scene name marks it as completed. GetInt reads a missing
        // key as 0.
        if (PlayerPrefs.GetInt(LevelManager.Chapters[chapter].Levels[level].LevelSceneName) == 1) {
            CompletedText.SetActive(true);
        }
        else {
            CompletedText.SetActive(false);
        }
        
        var levelScreenShot = LevelManager.Chapters[chapter].Levels[level].Screenshot;
        if (levelScreenShot) {
            LevelImage.sprite = levelScreenShot;
        }
        else {
            LevelImage.sprite = DefaultSprite;
        }
    }
}
