/*
 * Swaps an Image's sprite between an open and a closed sprite and tracks the current state in a
 * flag that ToggleState flips by calling Open or Close.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonIconState : MonoBehaviour
{
    public Sprite StateOpen;
    public Sprite StateClosed;
    private Image _image;
    private bool _open;
    
    private void Start()
    {
        _image = GetComponent<Image>();
    }

    public void Open()
    {
        _open = true;
        
        // If this runs before Start has cached the Image, the state still changes but the sprite
        // stays as it was.
        if (!_image)
        {
            return;
        }

        _image.sprite = StateOpen;
    }

    public void Close()
    {
        _open = false;
        
        if (!_image)
        {
            return;
        }

        _image.sprite = StateClosed;
    }

    public void ToggleState()
    {
        if (!_open)
        {
            Open();
        }
        else
        {
            Close();
        }
    }
}
