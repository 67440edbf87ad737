// Stand-in for TMPro.TextMeshPro, the text component placed in the 3D world.
namespace TMPro
{
    public class TextMeshPro : TMP_Text { }
}
