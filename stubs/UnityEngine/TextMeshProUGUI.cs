// A plain stand-in for TextMesh Pro: a text that a screen holds; nothing is drawn.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}
