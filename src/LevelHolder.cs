/*
 * Holds the title and description text fields for a level entry.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelHolder : MonoBehaviour
{
    public TMP_Text Title;
    public TMP_Text Description;
}
