using UnityEngine;

public class CoinComponent : MonoBehaviour
{
    /// <summary>
    /// Subscribes in OnEnable, so a CollisionComponent must be on this object by then.
    /// </summary>
    private void OnEnable()
    {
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
        // Only a Player-tagged contact collects the coin. Other contacts leave it in place.
        if (collider.tag == "Player")
        {
            Object.Destroy(gameObject);
            FSoundManager.PlaySound("pickup_flower");
        }
    }
}
