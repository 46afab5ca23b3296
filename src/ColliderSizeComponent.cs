using UnityEngine;

public class ColliderSizeComponent : MonoBehaviour
{
    /// <summary>
    /// Grows whichever 2D colliders exist by SpriteScale, e.g. a scale of 2 doubles the radius and
    /// size.
    /// </summary>
    private void Awake()
    {
        var circleCollider = gameObject.GetComponent<CircleCollider2D>();

        if (circleCollider != null)
        {
            circleCollider.radius *= Main.Instance.SpriteScale;
        }

        var boxCollider = gameObject.GetComponent<BoxCollider2D>();

        if (boxCollider != null)
        {
            boxCollider.size *= Main.Instance.SpriteScale;
        }
    }
}
