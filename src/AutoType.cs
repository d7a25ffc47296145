/*
 * Reveals a UI Text's authored string one character at a time. When a sound is assigned, it plays
 * that sound for each character.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
 
public class AutoType : MonoBehaviour 
{    
    public AudioClip sound;
    public float letterPause = 0.2f;
    private string message;
    AudioSource audio;
    Text text;
    
    // Use this for initialization
    void Start () 
    {
        text = GetComponent<Text>();

        audio = GetComponent<AudioSource>();
        // The authored text is captured before the field is cleared, so the coroutine can rebuild
        // it from the start.
        message = text.text;
        text.text = string.Empty;        
        StartCoroutine(TypeText());
    }
 
    IEnumerator TypeText()
    {
        foreach(char letter in message.ToCharArray())
        {
            text.text += letter;
            if (sound)
            {
                audio.PlayOneShot(sound);
            }
            // Each character waits one frame and then letterPause seconds, so the default 0.2
            // gives a little over 0.2 s per letter.
            yield return null;
            yield return new WaitForSeconds(letterPause);
        }
    }
}
