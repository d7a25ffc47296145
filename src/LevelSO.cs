/*
 * An asset describing one level: display name, level and chapter scene names, loading-screen text
 * and picture, fuel settings, and objective texts.
 */
using UnityEngine;

[CreateAssetMenu]
public class LevelSO : ScriptableObject
{
    [Tooltip("The player-visible name of the level.")]
    public string Name;

    /// <summary>
    /// CoreReference joins ChapterSceneName and LevelSceneName with a comma for the LoadLevel pref.
    /// MenuController uses LevelSceneName as the PlayerPrefs key for the level's progress, so
    /// renaming it loses saved progress.
    /// </summary>
    [Tooltip("The filename of the level scene.")]
    public string LevelSceneName;

    [Tooltip("The filename of the chapter scene.")]
    public string ChapterSceneName;

    [Multiline()]
    [Tooltip("The level description, which will appear on the loading screen.")]
    public string Description;

    [Tooltip("The a picture of the level.")]
    public Sprite Screenshot;

    public LevelConfiguration LevelConfig;

    [Multiline()]
    [Tooltip("A description of each objective in the level. This should match the objectives defined in the LevelController.")]
    public string[] ObjectiveStrings;

    [System.Serializable]
    public class LevelConfiguration
    {
        public float MaxFuel;
        public float Fuel;
    }
}
