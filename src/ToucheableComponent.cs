/*
 * Makes an object's sprite touchable while the component is enabled. A touch that begins inside
 * the sprite's rectangle, grown by expansionAmount, raises OnTouch and is claimed. The object
 * needs an ISpriteContainer with a sprite that is not null. Moves, ends and cancels are ignored.
 */
using UnityEngine;

public class ToucheableComponent : MonoBehaviour, FSingleTouchableInterface, FCapturedTouchableInterface
{
	public int touchpriority = 1;
	public float expansionAmount = 10f;

    public event SimpleDelegate OnTouch;

	public void OnEnable()
	{
		Futile.touchManager.AddSingleTouchTarget(this);
	}

    public void OnDisable()
    {
        Futile.touchManager.RemoveSingleTouchTarget(this);
    }

    public bool HandleSingleTouchBegan (FTouch touch)
    {
        ISpriteContainer sp = gameObject.GetComponent(typeof(ISpriteContainer)) as ISpriteContainer;
        FSprite sprite = sp.Sprite;

        if (!sp.Container.isVisible)
        {
            return false;
        }

        if (sprite.stage == null)
        {
            return false;
        }

        Vector2 lposition = sprite.StageToLocal(touch.position);

        //only register the collision if it's a touch that began in our area
        if (sprite.textureRect.CloneWithExpansion(expansionAmount).Contains(lposition))
        {
            if (OnTouch != null)
            {
                OnTouch.Invoke();
            }
            return true;
        }

        return false;
    }

    public void HandleSingleTouchMoved (FTouch touch)
    {
    }

    public void HandleSingleTouchEnded (FTouch touch)
    {
    }
    public void HandleSingleTouchCanceled (FTouch touch)
    {
    }

    /// <summary>
    /// Exposes the public touchpriority field through the touch interface.
    /// </summary>
    public int touchPriority {
        get {
            return touchpriority;
        }
    }
}
