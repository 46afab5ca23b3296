/*
 * Turns Unity's 2D collision and trigger entry callbacks into one OnCollisionEnter event carrying
 * the other object, and also raises that object's own event with this one.
 */
using UnityEngine;


public class CollisionComponent : MonoBehaviour
{
    public event GameObjectDelegate OnCollisionEnter;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (OnCollisionEnter != null) OnCollisionEnter(collision.gameObject);

        // Unity calls these methods on both objects, so when both carry this component each
        // listener hears one contact twice.
        var collisionComponent = collision.gameObject.GetComponent<CollisionComponent>();

        if (collisionComponent != null && collisionComponent.OnCollisionEnter != null)
        {
            collisionComponent.OnCollisionEnter(gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (OnCollisionEnter != null) OnCollisionEnter(collider.gameObject);

        var collisionComponent = collider.gameObject.GetComponent<CollisionComponent>();

        if (collisionComponent != null && collisionComponent.OnCollisionEnter != null)
        {
            collisionComponent.OnCollisionEnter(gameObject);
        }
    }
}
