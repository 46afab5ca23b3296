using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Creates the game's sprites and gives each the anchor ("hot spot") of its element from the
/// HotSpots file.
/// </summary>
public class SpriteManager
{
    private static SpriteManager m_instance = new SpriteManager();

    public static SpriteManager Instance
    {
        get { return m_instance; }
    }

    protected Dictionary<string, Vector2> hotspots = new Dictionary<string, Vector2>();

    /// <summary>
    /// T is FSprite (spriteID is an element name) or FAnimatedSpriteInstance (spriteID names the
    /// frames spriteID_anim_NN.png).
    /// </summary>
    public T CreateSprite<T>(string spriteID) where T : FSprite
    {
        FSprite sprite;
        if (typeof(T) == typeof(FAnimatedSpriteInstance))
            sprite = new FAnimatedSpriteInstance(spriteID);
        else
            sprite = new FSprite(spriteID);

        ApplyHotSpot(sprite);
        return sprite as T;
    }

    /// <summary>
    /// Gives the sprite the anchor of its current element, when the HotSpots file has one.
    /// </summary>
    public void ApplyHotSpot(FSprite sprite)
    {
        Vector2 hotspot;
        if (hotspots.TryGetValue(sprite.element.name, out hotspot))
        {
            sprite.anchorX = hotspot.x;
            sprite.anchorY = hotspot.y;
        }
    }

    /// <summary>
    /// Reads the HotSpots text resource: one "elementName anchorX anchorY" line per element.
    /// </summary>
    public void LoadHotSpotFile()
    {
        hotspots.Clear();
        TextAsset file = Resources.Load<TextAsset>("HotSpots");
        if (file == null)
        {
            ConsoleLog.Log("No HotSpots file");
            return;
        }
        foreach (string line in file.text.Split('\n'))
        {
            string[] fields = line.Split(new char[] { ' ', '\t', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
            float x, y;
            if (fields.Length >= 3 && float.TryParse(fields[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(fields[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            {
                hotspots[fields[0]] = new Vector2(x, y);
            }
        }
    }
}
