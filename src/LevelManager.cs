/*
 * Loads a playable level by adding scenes behind a loading screen: the Player scene, the chapter
 * scene and, optionally, a level scene. Start picks up a "chapter,level" request saved in
 * PlayerPrefs. LoadLevel can also be called directly, for example by the Launch button in the
 * level details. When loading ends, the scene that was active before is unloaded and the chapter
 * scene becomes active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour {
    public GameObject MenuCanvas;
    public GameObject LoadingCanvas;
    public TMP_Text   LoadingText;

    public Chapter[] Chapters;

    private void Awake() {
    }

    private void Start() {
        if (PlayerPrefs.HasKey("LoadLevel")) {
            string[] savedLevel = PlayerPrefs.GetString("LoadLevel").Split(',');

            // Any value that doesn't split into exactly two parts loads only the chapter scene.
            // The key is deleted, so the request runs once.
            if(savedLevel.Length == 2) LoadLevel(savedLevel[0], savedLevel[1]);
            else LoadLevel(savedLevel[0], string.Empty);
            PlayerPrefs.DeleteKey("LoadLevel");
        }
    }

    public void LoadLevel(string chapterName, string levelName) {
        StartCoroutine(LoadNextLevel(chapterName, levelName));
    }

    private IEnumerator LoadNextLevel(string chapterName, string levelName) {
        var singleLevel = levelName == string.Empty;
        LoadingCanvas.SetActive(true);
        MenuCanvas.SetActive(false);

        AsyncOperation load = SceneManager.LoadSceneAsync("Player", LoadSceneMode.Additive);
        while (!load.isDone) {
            LoadingText.SetText("Energizing Multicapacitors...");
            yield return null;
        }

        load = SceneManager.LoadSceneAsync(chapterName, LoadSceneMode.Additive);
        while (!load.isDone) {
            LoadingText.SetText("Accessing Magnetic Interoperators...");
            yield return null;
        }

        if (!singleLevel) {
            load = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
            while (!load.isDone) {
                LoadingText.SetText("Reticulating Splines...");
                yield return null;
            }
        }

        // Waiting a frame lets the added scenes start before the scene that is still active is
        // unloaded and the chapter scene is set active.
        yield return new WaitForEndOfFrame();
        SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(chapterName));
    }

    [Serializable]
    public class Chapter {
        [Tooltip("The player-visible name of the chapter.")]
        public string Name; 
        [Tooltip("The filename of the chapter scene.")]
        public string SceneName; 
        [Multiline]
        [Tooltip("The chapter description, which will probably appear somewhere.")]
        public string Description;
        public LevelSO[] Levels;
    }
}
