// Replacement for the Futile 2D framework's FButton (written from the game's calls).
using System;
using UnityEngine;

/// <summary>
/// A sprite that takes a touch beginning inside its hit rect (playing the click sound and showing
/// the down element) and fires SignalRelease when that touch ends inside the rect. A button that is
/// off the stage, or has a hidden node up its chain, takes no touch.
/// </summary>
public class FButton : FContainer, FSingleTouchableInterface {
    protected FAtlasElement _upElement;
    protected FAtlasElement _downElement;
    protected FAtlasElement _overElement;
    protected bool _supportsOver;
    protected FSprite _sprite;
    protected float _anchorX = 0.5f;
    protected float _anchorY = 0.5f;
    protected Rect _hitRect;
    protected string _clickSoundName;
    protected FLabel _label;

    public event Action<FButton> SignalRelease;

    // For subclasses that build the sprite themselves.
    public FButton() {
    }

    public FButton(string upElementName, string downElementName, string clickSoundName) {
        _upElement = Futile.atlasManager.GetElementWithName(upElementName);
        _downElement = Futile.atlasManager.GetElementWithName(downElementName);
        _sprite = new FSprite(upElementName);
        _sprite.anchorX = _anchorX;
        _sprite.anchorY = _anchorY;
        AddChild(_sprite);
        _hitRect = _sprite.textureRect;
        _clickSoundName = clickSoundName;
        EnableSingleTouch();
    }

    public FSprite sprite { get { return _sprite; } }
    public FLabel label { get { return _label; } }
    public float anchorX { get { return _anchorX; } }
    public float anchorY { get { return _anchorY; } }

    public virtual FLabel AddLabel(string fontName, string text, Color color) {
        if (_label != null) {
            RemoveChild(_label);
        }
        _label = new FLabel(fontName, text);
        _label.color = color;
        AddChild(_label);
        return _label;
    }

    // The over element needs a pointer hovering; there is none, so nothing changes.
    protected void HandleUpdate() {
    }

    public bool HandleSingleTouchBegan(FTouch touch) {
        if (stage == null) {
            return false;
        }
        for (FNode node = this; node != null; node = node.container) {
            if (!node.isVisible) {
                return false;
            }
        }
        if (!_hitRect.Contains(StageToLocal(touch.position))) {
            return false;
        }
        if (_downElement != null) {
            _sprite.element = _downElement;
        }
        if (_clickSoundName != null) {
            FSoundManager.PlaySound(_clickSoundName);
        }
        return true;
    }

    public void HandleSingleTouchMoved(FTouch touch) {
    }

    public void HandleSingleTouchEnded(FTouch touch) {
        HandleSingleTouchCanceled(touch);
        if (_hitRect.Contains(StageToLocal(touch.position)) && SignalRelease != null) {
            SignalRelease(this);
        }
    }

    public void HandleSingleTouchCanceled(FTouch touch) {
        if (_upElement != null) {
            _sprite.element = _upElement;
        }
    }
}
