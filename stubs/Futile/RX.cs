// Replacement for the Futile 2D framework's Rix helpers RXRandom, RXUtils.GetAngle and Rect.CloneWithExpansion (written from the game's calls).
using System;
using UnityEngine;

public static class RXRandom {
    /// <summary>A float from low (included) to high.</summary>
    public static float Range(float low, float high) {
        return low + (float)System.Random.Shared.NextDouble() * (high - low);
    }
}

public static class RXUtils {
    /// <summary>The direction's angle in degrees, clockwise from +x, as Futile's rotation.</summary>
    public static float GetAngle(this Vector2 vector) {
        return (float)(Math.Atan2(-vector.y, vector.x) * 180.0 / Math.PI);
    }
}

public static class RXRectExtensions {
    public static Rect CloneWithExpansion(this Rect rect, float expansion) {
        return new Rect(rect.x - expansion, rect.y - expansion, rect.width + expansion * 2f, rect.height + expansion * 2f);
    }
}
