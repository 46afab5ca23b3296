using UnityEngine;

public static class ColorTools
{
    /// <summary>
    /// 24-bit RGB, e.g. 0xFEDC96; the colour is always opaque.
    /// </summary>
    public static Color ColorFromHexa(uint rgb)
    {
        return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
    }
}
