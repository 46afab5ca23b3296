// Replacement for the Futile 2D framework's FLabel, FLabelAlignment and FTextParams (written from the game's calls).
using UnityEngine;

public enum FLabelAlignment {
    Center,
    Left,
    Right
}

// The game passes a fresh one and sets nothing on it.
public class FTextParams {
}

/// <summary>A text at the node. The alignment sets anchorX: Left 0, Center 0.5, Right 1.</summary>
public class FLabel : FNode {
    private FLabelAlignment _alignment;

    public string text { get; set; }
    public float anchorX { get; set; } = 0.5f;
    public float anchorY { get; set; } = 0.5f;
    public Color color { get; set; } = Color.white;

    // No glyphs are laid out, so the font is not kept.
    public FLabel(string fontName, string text) {
        this.text = text;
    }

    public FLabelAlignment alignment {
        get { return _alignment; }
        set {
            _alignment = value;
            anchorX = value == FLabelAlignment.Left ? 0f : value == FLabelAlignment.Right ? 1f : 0.5f;
        }
    }
}
