/*
 * Destroys its own object on the first contact its CollisionComponent reports, whatever it hits,
 * listening only while enabled.
 */
using UnityEngine;

public class DestroyOnCollideComponent : MonoBehaviour
{
    private void OnEnable()
    {
        // GetComponent must find a CollisionComponent here, or the subscription throws.
        CollisionComponent component = gameObject.GetComponent<CollisionComponent>();
        component.OnCollisionEnter += OnCollision;
        
    }

    private void OnDisable()
    {
        CollisionComponent component = gameObject.GetComponent<CollisionComponent>();
        component.OnCollisionEnter -= OnCollision;
        
    }

    private void OnCollision(GameObject collider)
    {
        Object.Destroy(gameObject);
        
    }
}
