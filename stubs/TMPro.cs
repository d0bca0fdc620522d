// Stand-in for TextMesh Pro: the UI text component (holds its text; nothing is drawn).
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        public string text = "";
        public float fontSize = 36f;
    }
}
