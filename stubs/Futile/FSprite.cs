// Replacement for the Futile 2D framework's FSprite and FSliceSprite (written from the game's calls).
using UnityEngine;

/// <summary>
/// An atlas element shown at the node. Its size is the element's size times the scale; setting
/// width or height sets the scale. The anchor places the element around the node's position.
/// </summary>
public class FSprite : FNode {
    protected FAtlasElement _element;
    // The unscaled size.
    protected float _width, _height;

    public float anchorX { get; set; } = 0.5f;
    public float anchorY { get; set; } = 0.5f;
    public Color color { get; set; } = Color.white;
    // Horizontal flip: drawing only.
    public bool Mirror { get; set; }

    public FSprite(string elementName) {
        _element = Futile.atlasManager.GetElementWithName(elementName);
        HandleElementChanged();
    }

    public FAtlasElement element {
        get { return _element; }
        set {
            _element = value;
            HandleElementChanged();
        }
    }

    public virtual void HandleElementChanged() {
        _width = _element.sourceSize.x;
        _height = _element.sourceSize.y;
    }

    public float width {
        get { return _width * scaleX; }
        set { scaleX = value / _width; }
    }

    public float height {
        get { return _height * scaleY; }
        set { scaleY = value / _height; }
    }

    /// <summary>The element's rectangle in the sprite's own coordinates.</summary>
    public Rect textureRect {
        get { return new Rect(-anchorX * _width, -anchorY * _height, _width, _height); }
    }
}

/// <summary>An element stretched to a given size (the insets only matter for drawing).</summary>
public class FSliceSprite : FSprite {
    public FSliceSprite(string elementName, float width, float height, float insetTop, float insetRight, float insetBottom, float insetLeft) : base(elementName) {
        _width = width;
        _height = height;
    }

    // A new element keeps the sliced size.
    public override void HandleElementChanged() {
    }
}
