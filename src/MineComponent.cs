/*
 * Sets a mine sinking at a random speed and attaches bubble particles to its sprite, and disabling
 * removes and destroys the bubbles.
 */
using UnityEngine;

public class MineComponent : MonoBehaviour
{
    protected GameObject bubbles;
    protected FContainer bubblesContainer = new FContainer();

    protected void Start()
    {
        GamePage gamepage = Main.Instance.Gamepage.GetComponent<GamePage>();
        MoveWithDecorComponent move = gameObject.GetComponent<MoveWithDecorComponent>();
        // The downward speed is between 75 and 130 units per second, scaled by the game's moving
        // speed factor and the sprite scale.
        move.SpeedDir.y = -RXRandom.Range(75, 130)*gamepage.MovingSpeedFactor* Main.Instance.SpriteScale;

        FSpriteComponent spriteComp = gameObject.GetComponent<FSpriteComponent>();

        spriteComp.Container.AddChild(bubblesContainer);
        // At scale 1, the bubbles sit 40 left of and 20 below the sprite's origin.
        bubbles = EntityFactory.CreateParticles(bubblesContainer, "WaterBubbles" + Futile.resourceSuffix, new Vector2(-40 * Main.Instance.SpriteScale, -20 * Main.Instance.SpriteScale));
    }

    protected void OnDisable()
    {
        bubblesContainer.RemoveAllChildren();
        Object.Destroy(bubbles);
        bubbles = null;
    }
}
