// Stand-in for the Unity engine: TextMesh Pro's TMP_Text, TextMeshProUGUI and TextMeshPro (the text is kept, not drawn).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";

        public string text { get => m_text; set => m_text = value; }

        public void SetText(string sourceText)
        {
            m_text = sourceText;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
