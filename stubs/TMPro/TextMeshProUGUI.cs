// Stand-in for TMPro.TextMeshProUGUI, the UI text component (a MaskableGraphic).
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text { }
}
