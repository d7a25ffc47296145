using UnityEngine;

public class URLButton : MonoBehaviour
{
    //Opens URL in browser

    public void OpenURL(string url)
    {
        // The URL comes from the button event, so one script serves any link.
        Application.OpenURL(url);
    }
}
