// Replacement for the parallax Futile extension's FParallaxLayer and ScrollDirection (written from the game's calls).
using System.Collections.Generic;
using UnityEngine;

// The game scrolls to the left only.
public enum ScrollDirection {
    Left
}

/// <summary>
/// `count` copies of an image side by side that scroll left by Speed units a second (scaled time)
/// while on stage, wrapping every image width.
/// </summary>
public class FParallaxLayer : FContainer {
    private List<FSprite> _sprites = new List<FSprite>();
    private float _offset;
    private float _anchorX = 0.5f, _anchorY = 0.5f;

    public int Speed { get; set; }

    public FParallaxLayer(ScrollDirection direction, string elementName, int count) {
        for (int i = 0; i < count; i++) {
            FSprite sprite = new FSprite(elementName);
            _sprites.Add(sprite);
            AddChild(sprite);
        }
        Place();
        ListenForUpdate(HandleUpdate);
    }

    public float anchorX {
        get { return _anchorX; }
        set { _anchorX = value; Place(); }
    }

    public float anchorY {
        get { return _anchorY; }
        set { _anchorY = value; Place(); }
    }

    private void HandleUpdate() {
        if (_sprites.Count > 0 && _sprites[0].width > 0f) {
            _offset = (_offset - Speed * Time.deltaTime) % _sprites[0].width;
            Place();
        }
    }

    private void Place() {
        for (int i = 0; i < _sprites.Count; i++) {
            _sprites[i].anchorX = _anchorX;
            _sprites[i].anchorY = _anchorY;
            _sprites[i].x = _offset + i * _sprites[i].width;
        }
    }
}
