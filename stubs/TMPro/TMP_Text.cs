// Plain stand-in for the rich text components (namespace TMPro), written for this project: only the members the game calls.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
