using System.Collections.Generic;

/// <summary>
/// Builds every animated sprite's animations from the atlas elements named
/// spriteID_anim_NN.png (e.g. jellyfish_loop_01.png), frames in NN order.
/// </summary>
public class FAnimatedSpriteManager
{
    private static FAnimatedSpriteManager m_instance = null;

    protected Dictionary<string, Dictionary<string, FAnimation>> sprites = new Dictionary<string, Dictionary<string, FAnimation>>();

    /// <summary>
    /// Built on first use, after Futile has loaded its atlases.
    /// </summary>
    public static FAnimatedSpriteManager Get()
    {
        if (m_instance == null)
            m_instance = new FAnimatedSpriteManager();
        return m_instance;
    }

    protected FAnimatedSpriteManager()
    {
        foreach (FAtlas atlas in Futile.atlasManager.Atlases)
        {
            foreach (FAtlasElement element in atlas.elements)
            {
                string name = element.name.EndsWith(".png") ? element.name.Substring(0, element.name.Length - 4) : element.name;
                int last = name.LastIndexOf('_');
                int index;
                if (last <= 0 || !int.TryParse(name.Substring(last + 1), out index))
                    continue;
                int first = name.LastIndexOf('_', last - 1);
                if (first <= 0)
                    continue;

                string spriteID = name.Substring(0, first);
                string animname = name.Substring(first + 1, last - first - 1);
                if (!sprites.ContainsKey(spriteID))
                    sprites[spriteID] = new Dictionary<string, FAnimation>();
                if (!sprites[spriteID].ContainsKey(animname))
                    sprites[spriteID][animname] = new FAnimation() { name = animname };
                sprites[spriteID][animname].frames.Add(new FFrame(index, element));
            }
        }
        foreach (Dictionary<string, FAnimation> animations in sprites.Values)
        {
            foreach (FAnimation animation in animations.Values)
                animation.frames.Sort(new FFrame.FFrameComparer());
        }
    }

    /// <summary>
    /// The animations of spriteID, empty when the atlas has no frames for it.
    /// </summary>
    public Dictionary<string, FAnimation> GetAnimations(string spriteID)
    {
        Dictionary<string, FAnimation> animations;
        if (!sprites.TryGetValue(spriteID, out animations))
            animations = new Dictionary<string, FAnimation>();
        return animations;
    }
}
