/*
 * Moves its object at a fixed velocity per second, independent of the decor scroll.
 */
using UnityEngine;

public class MoveComponent : MonoBehaviour
{
    public Vector3 SpeedDir = new Vector3();

    public MoveComponent()
    {
    }

    public void SetSpeedDir(Vector3 newspeedir)
    {
        SpeedDir = newspeedir;
        // The sprite turns to face the new direction only when the velocity has a vertical part,
        // so a purely horizontal speed keeps the old rotation.
        if (SpeedDir.y != 0)
        {
            ISpriteContainer spritecontainer = gameObject.GetComponent(typeof(ISpriteContainer)) as ISpriteContainer;
            if (spritecontainer != null)
            {
                // Converting to Vector2 drops z before normalising.
                Vector2 n = SpeedDir;
                n.Normalize();
                spritecontainer.Sprite.rotation = RXUtils.GetAngle(n);
            }
        }
    }

    protected void Update()
    {
        gameObject.transform.position += new Vector3(SpeedDir.x * Time.smoothDeltaTime, SpeedDir.y * Time.smoothDeltaTime, 0);
    }
}
