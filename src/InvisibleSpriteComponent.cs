/*
 * Gives an object a white sprite with alpha 0, so it has a sprite and its size without showing
 * anything.
 */
using UnityEngine;

public class InvisibleSpriteComponent : FSpriteComponent
{
    public InvisibleSpriteComponent()
    {
        spriteID = "Futile_White";
    }

    protected void Awake()
    {
        sprite = SpriteManager.Instance.CreateSprite<FSprite>(spriteID);
        sprite.alpha = 0;
        container.SetPosition(gameObject.transform.position);
        container.AddChild(sprite);
    }
}
