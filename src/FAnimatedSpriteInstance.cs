using UnityEngine;

/// <summary>
/// An animated sprite built by FAnimatedSpriteManager. It shows the first frame of its first
/// animation until PlayAnim, then steps 10 frames per second while it is on the stage.
/// </summary>
public class FAnimatedSpriteInstance : FAnimatedSprite
{
    protected const float FrameTime = 0.1f;

    protected FAnimation current;
    protected int frame;
    protected float timer;
    protected bool loop;
    protected System.Action onEnd;

    public FAnimatedSpriteInstance(string spriteID) : base(FirstElementName(spriteID))
    {
        animations = FAnimatedSpriteManager.Get().GetAnimations(spriteID);
        ListenForUpdate(HandleUpdate);
    }

    /// <summary>
    /// With no frames in the atlas, spriteID itself is taken as the element name.
    /// </summary>
    protected static string FirstElementName(string spriteID)
    {
        foreach (FAnimation animation in FAnimatedSpriteManager.Get().GetAnimations(spriteID).Values)
        {
            if (animation.frames.Count > 0)
                return animation.frames[0].element.name;
        }
        return spriteID;
    }

    /// <summary>
    /// Starts animName from its first frame. onEnd (may be null) runs when a non-looping
    /// animation has shown its last frame.
    /// </summary>
    public void PlayAnim(string animName, bool loop, System.Action onEnd)
    {
        FAnimation animation;
        if (!animations.TryGetValue(animName, out animation) || animation.frames.Count == 0)
        {
            ConsoleLog.Log("No animation " + animName + " for " + element.name);
            current = null;
            return;
        }
        current = animation;
        this.loop = loop;
        this.onEnd = onEnd;
        frame = 0;
        timer = 0f;
        ShowFrame();
    }

    protected void ShowFrame()
    {
        element = current.frames[frame].element;
        SpriteManager.Instance.ApplyHotSpot(this);
    }

    protected void HandleUpdate()
    {
        if (current == null)
            return;

        timer += Time.deltaTime;
        while (current != null && timer >= FrameTime)
        {
            timer -= FrameTime;
            if (frame + 1 < current.frames.Count)
            {
                frame++;
                ShowFrame();
            }
            else if (loop)
            {
                frame = 0;
                ShowFrame();
            }
            else
            {
                current = null;
                if (onEnd != null)
                    onEnd();
            }
        }
    }
}
