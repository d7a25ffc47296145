// Stand-in for TextMesh Pro's TMP_Text: keeps the text and colour set on it.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text;
        public Color color = Color.white;

        public void SetText(string sourceText) => text = sourceText;
    }
}
