/*
 * Holds references to a level button's label, image and button.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
    public TMP_Text Text;
    public Image    Image;
    public Button   Button;
}
