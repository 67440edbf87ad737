// Stand-in for TMPro.TMP_SpriteAsset: the sheet of the sprites that <sprite=N> tags name, and the material
// that draws them. An asset comes with its material.
using UnityEngine;

namespace TMPro
{
    public class TMP_SpriteAsset : Object
    {
        public Texture spriteSheet;
        public Material material = new Material();
    }
}
