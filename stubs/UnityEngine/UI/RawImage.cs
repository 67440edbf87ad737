// Stand-in for UnityEngine.UI.RawImage: keeps its texture and UV rectangle; nothing is drawn.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get => m_Texture; set => m_Texture = value; }

        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
    }
}
