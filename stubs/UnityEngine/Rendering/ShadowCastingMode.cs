// Stand-in for UnityEngine.Rendering's ShadowCastingMode: how a renderer casts shadows (a kept value).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
