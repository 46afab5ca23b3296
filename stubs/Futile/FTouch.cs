// Replacement for the Futile 2D framework's FTouch, touch interfaces and FTouchManager (written from the game's calls).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>A touch in stage coordinates.</summary>
public class FTouch {
    public int fingerId;
    public Vector2 position;
    public TouchPhase phase;
}

public interface FCapturedTouchableInterface {
    int touchPriority { get; }
}

public interface FSingleTouchableInterface : FCapturedTouchableInterface {
    bool HandleSingleTouchBegan(FTouch touch);
    void HandleSingleTouchMoved(FTouch touch);
    void HandleSingleTouchEnded(FTouch touch);
    void HandleSingleTouchCanceled(FTouch touch);
}

public interface FMultiTouchableInterface {
    void HandleMultiTouch(FTouch[] touches);
}

/// <summary>
/// A beginning touch goes to the single-touch targets by touchPriority, highest first; the first
/// that returns true captures it and gets its moves and its end. Multi-touch targets get every
/// touch each frame. Adding twice or removing an absent target does nothing; targets added or
/// removed while touches are handed out are safe.
/// </summary>
public class FTouchManager {
    private List<FSingleTouchableInterface> _singleTargets = new List<FSingleTouchableInterface>();
    private List<FMultiTouchableInterface> _multiTargets = new List<FMultiTouchableInterface>();
    private Dictionary<int, FSingleTouchableInterface> _captured = new Dictionary<int, FSingleTouchableInterface>();

    public void AddSingleTouchTarget(FSingleTouchableInterface target) {
        if (!_singleTargets.Contains(target)) {
            _singleTargets.Add(target);
        }
    }

    public void RemoveSingleTouchTarget(FSingleTouchableInterface target) {
        _singleTargets.Remove(target);
        foreach (int fingerId in _captured.Where(pair => pair.Value == target).Select(pair => pair.Key).ToList()) {
            _captured.Remove(fingerId);
        }
    }

    public void AddMultiTouchTarget(FMultiTouchableInterface target) {
        if (!_multiTargets.Contains(target)) {
            _multiTargets.Add(target);
        }
    }

    public void RemoveMultiTouchTarget(FMultiTouchableInterface target) {
        _multiTargets.Remove(target);
    }

    internal void HandleTouches(FTouch[] touches) {
        foreach (FTouch touch in touches) {
            FSingleTouchableInterface target;
            if (touch.phase == TouchPhase.Began) {
                _captured.Remove(touch.fingerId);
                foreach (FSingleTouchableInterface candidate in _singleTargets.OrderByDescending(t => t.touchPriority).ToList()) {
                    if (_singleTargets.Contains(candidate) && candidate.HandleSingleTouchBegan(touch)) {
                        _captured[touch.fingerId] = candidate;
                        break;
                    }
                }
            } else if (_captured.TryGetValue(touch.fingerId, out target)) {
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                    _captured.Remove(touch.fingerId);
                }
                if (touch.phase == TouchPhase.Ended) {
                    target.HandleSingleTouchEnded(touch);
                } else if (touch.phase == TouchPhase.Canceled) {
                    target.HandleSingleTouchCanceled(touch);
                } else {
                    target.HandleSingleTouchMoved(touch);
                }
            }
        }
        foreach (FMultiTouchableInterface target in _multiTargets.ToArray()) {
            if (_multiTargets.Contains(target)) {
                target.HandleMultiTouch(touches);
            }
        }
    }
}
