// Replacement for the Futile 2D framework's FNode, FContainer and FStage (written from the game's calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A node of the scene graph: position, scale, rotation (degrees, clockwise), alpha and visibility,
/// its container, and whether it is on the stage. Touch and update registrations follow stage
/// membership.
/// </summary>
public class FNode {
    internal FContainer _container;
    internal FStage _stage;
    internal bool _isOnStage;
    internal int _depth;
    private bool _isSingleTouchable;
    private List<Futile.FutileUpdateDelegate> _updateCallbacks;

    public float x { get; set; }
    public float y { get; set; }
    public float scaleX { get; set; } = 1f;
    public float scaleY { get; set; } = 1f;
    public float rotation { get; set; }
    public float alpha { get; set; } = 1f;
    public bool isVisible { get; set; } = true;
    // Kept only: no container of the game sorts its children by z.
    public float sortZ { get; set; }

    public float scale {
        get { return scaleX; }
        set { scaleX = scaleY = value; }
    }

    public FContainer container { get { return _container; } }
    public FStage stage { get { return _stage; } }

    /// <summary>The node's index in draw order on the stage (containers before their children).</summary>
    public int depth {
        get {
            if (_stage != null) {
                _stage.UpdateDepths();
            }
            return _depth;
        }
    }

    public int touchPriority { get { return depth; } }

    public void SetPosition(float newX, float newY) {
        x = newX;
        y = newY;
    }

    public void SetPosition(Vector2 position) {
        SetPosition(position.x, position.y);
    }

    public void RemoveFromContainer() {
        if (_container != null) {
            _container.RemoveChild(this);
        }
    }

    public virtual void HandleAddedToStage() {
        _isOnStage = true;
        if (_isSingleTouchable) {
            Futile.touchManager.AddSingleTouchTarget((FSingleTouchableInterface)this);
        }
        if (_updateCallbacks != null) {
            Futile.instance.updateCallbacks.AddRange(_updateCallbacks);
        }
    }

    public virtual void HandleRemovedFromStage() {
        _isOnStage = false;
        _stage = null;
        if (_isSingleTouchable) {
            Futile.touchManager.RemoveSingleTouchTarget((FSingleTouchableInterface)this);
        }
        if (_updateCallbacks != null) {
            foreach (Futile.FutileUpdateDelegate callback in _updateCallbacks) {
                Futile.instance.updateCallbacks.Remove(callback);
            }
        }
    }

    /// <summary>The node (an FSingleTouchableInterface) takes touches while it is on the stage.</summary>
    protected void EnableSingleTouch() {
        _isSingleTouchable = true;
        if (_isOnStage) {
            Futile.touchManager.AddSingleTouchTarget((FSingleTouchableInterface)this);
        }
    }

    /// <summary>The callback runs every frame while the node is on the stage.</summary>
    public void ListenForUpdate(Futile.FutileUpdateDelegate callback) {
        if (_updateCallbacks == null) {
            _updateCallbacks = new List<Futile.FutileUpdateDelegate>();
        }
        _updateCallbacks.Add(callback);
        if (_isOnStage) {
            Futile.instance.updateCallbacks.Add(callback);
        }
    }

    public Vector2 StageToLocal(Vector2 point) {
        List<FNode> chain = new List<FNode>();
        for (FNode node = this; node != null; node = node._container) {
            chain.Add(node);
        }
        for (int i = chain.Count - 1; i >= 0; i--) {
            FNode node = chain[i];
            double r = node.rotation * Math.PI / 180.0, c = Math.Cos(r), s = Math.Sin(r);
            double dx = point.x - node.x, dy = point.y - node.y;
            point = new Vector2((float)((dx * c - dy * s) / node.scaleX), (float)((dx * s + dy * c) / node.scaleY));
        }
        return point;
    }

    internal Vector2 LocalToStage(Vector2 point) {
        for (FNode node = this; node != null; node = node._container) {
            double r = node.rotation * Math.PI / 180.0, c = Math.Cos(r), s = Math.Sin(r);
            double px = point.x * node.scaleX, py = point.y * node.scaleY;
            point = new Vector2((float)(node.x + px * c + py * s), (float)(node.y - px * s + py * c));
        }
        return point;
    }
}

public class FContainer : FNode {
    internal List<FNode> _childNodes = new List<FNode>();

    public void AddChild(FNode node) {
        AddChildAtIndex(node, _childNodes.Count);
    }

    /// <summary>A node already in this container moves to the index (AddChild: to the top).</summary>
    public void AddChildAtIndex(FNode node, int index) {
        if (node == this) {
            return;
        }
        bool moving = node._container == this;
        if (moving) {
            _childNodes.Remove(node);
        } else {
            node.RemoveFromContainer();
            node._container = this;
        }
        _childNodes.Insert(Math.Min(index, _childNodes.Count), node);
        HandleChildrenChanged();
        if (!moving && _isOnStage) {
            node._stage = _stage;
            node.HandleAddedToStage();
        }
    }

    /// <summary>Does nothing for a node that is not a child.</summary>
    public void RemoveChild(FNode node) {
        if (node._container != this) {
            return;
        }
        if (node._isOnStage) {
            node.HandleRemovedFromStage();
        }
        if (node._container == this) {
            node._container = null;
            _childNodes.Remove(node);
            HandleChildrenChanged();
        }
    }

    public void RemoveAllChildren() {
        foreach (FNode node in _childNodes.ToArray()) {
            RemoveChild(node);
        }
    }

    public override void HandleAddedToStage() {
        base.HandleAddedToStage();
        foreach (FNode node in _childNodes.ToArray()) {
            if (node._container == this && !node._isOnStage && _isOnStage) {
                node._stage = _stage;
                node.HandleAddedToStage();
            }
        }
    }

    public override void HandleRemovedFromStage() {
        foreach (FNode node in _childNodes.ToArray()) {
            if (node._container == this && node._isOnStage) {
                node.HandleRemovedFromStage();
            }
        }
        base.HandleRemovedFromStage();
    }

    private void HandleChildrenChanged() {
        if (_stage != null) {
            _stage._depthsDirty = true;
        }
    }
}

public class FStage : FContainer {
    internal bool _depthsDirty = true;

    internal FStage() {
        _stage = this;
        _isOnStage = true;
    }

    internal void UpdateDepths() {
        if (_depthsDirty) {
            _depthsDirty = false;
            int next = 0;
            Number(this, ref next);
        }
    }

    private static void Number(FNode node, ref int next) {
        node._depth = next++;
        FContainer container = node as FContainer;
        if (container != null) {
            foreach (FNode child in container._childNodes) {
                Number(child, ref next);
            }
        }
    }

    /// <summary>
    /// What the stage shows, in draw order: `label "text" at (x, y)` and `sprite element at (x, y)`
    /// for every label and sprite whose whole chain is visible with alpha above 0; (x, y) is the
    /// node's own position in stage coordinates, rounded.
    /// </summary>
    internal static List<string> Listing() {
        List<string> lines = new List<string>();
        if (Futile.stage != null) {
            List(Futile.stage, lines);
        }
        return lines;
    }

    private static void List(FNode node, List<string> lines) {
        if (!node.isVisible || node.alpha <= 0f) {
            return;
        }
        FLabel label = node as FLabel;
        FSprite sprite = node as FSprite;
        if (label != null || sprite != null) {
            Vector2 p = node.LocalToStage(new Vector2(0f, 0f));
            string what = label != null ? "label \"" + (label.text ?? "").Replace("\n", "\\n") + "\"" : "sprite " + sprite.element.name;
            lines.Add(what + " at (" + Round(p.x) + ", " + Round(p.y) + ")");
        }
        FContainer container = node as FContainer;
        if (container != null) {
            foreach (FNode child in container._childNodes) {
                List(child, lines);
            }
        }
    }

    private static string Round(float value) {
        return ((int)Math.Floor(value + 0.5f)).ToString(CultureInfo.InvariantCulture);
    }
}
