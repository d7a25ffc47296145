/*
 * Shows the win, lose, tutorial or Avcon end screen and logs a level timer that advances only
 * while the CoreReference menu is closed. ResetAvcon hands control to the GameStart component on
 * the same object.
 */
using TMPro;
using UnityEngine;

public class EndScreen : MonoBehaviour
{
    public GameObject WinScreen;
    public GameObject LoseScreen;
    public GameObject TutorialScreen;
    public GameObject AvconScreen;
    public TMP_Text LoseText;

    private float _timer;
    private CoreReference _core;
    
    private void Start()
    {
        _core = GetComponent<CoreReference>();
    }

    public void DisplayWinScreen()
    {
        WinScreen.SetActive(true);
        
        print("Level completed in " + _timer);
    }

    public void DisplayLoseScreen()
    {
        LoseScreen.SetActive(true);
        
        print("Level completed in " + _timer);
    }

    public void DisplayTutorialScreen()
    {
        TutorialScreen.SetActive(true);
        
        print("Level completed in " + _timer);
    }

    public void DisplayAvconScreen()
    {
        AvconScreen.SetActive(true);
        
        print("Level completed in " + _timer);
    }

    public void ResetAvcon()
    {
        GetComponent<GameStart>().AvconSplash();
    }

    private void Update()
    {
        // Time spent with the menu open is left out of the logged time.
        if (!_core.MenuOpen)
        {
            _timer += Time.deltaTime;
        }
    }
}
