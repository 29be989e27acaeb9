// Stand-in for Unity's sprite atlases (UnityEngine.U2D.SpriteAtlas): an atlas holds blank placeholder sprites by
// name and GetSprite hands out a copy as Unity does; no packing, no textures, no rendering.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        List<Sprite> m_Sprites = new List<Sprite>();

        public SpriteAtlas() { name = ""; }

        // Builds an atlas from its placeholder file: one sprite name a line (blank lines ignored).
        public static SpriteAtlas FromNames(string name, IEnumerable<string> spriteNames)
        {
            var atlas = new SpriteAtlas { name = name };
            foreach (var n in spriteNames.Select(s => s.Trim()).Where(s => s.Length > 0))
                atlas.m_Sprites.Add(new Sprite { name = n });
            return atlas;
        }

        // Like Unity: a new copy named "<name>(Clone)", or null when the atlas has no sprite of that name.
        public Sprite GetSprite(string name)
        {
            var s = m_Sprites.FirstOrDefault(x => x.name == name);
            return s != null ? s.Clone(name + "(Clone)") : null;
        }
    }
}
