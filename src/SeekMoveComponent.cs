/*
 * Steers a projectile toward the nearest object on layer 10 that lies ahead of it on x, keeping
 * its speed and turning its sprite to its heading. The target is chosen only once, at Start. Once
 * the target falls behind on x, the heading stays fixed.
 */
using UnityEngine;

public class SeekMoveComponent : MonoBehaviour
{
    protected GameObject target;
    public Vector3 SpeedDir = new Vector3();
    protected FSprite sprite;

    void Start()
    {
        float minweight = float.MaxValue;
        GamePage gamepage = Main.Instance.Gamepage.GetComponent<GamePage>();
        // Searches every descendant of the objects root, skipping the root itself.
        foreach (Transform mytransform in gamepage.Objects.transform.GetComponentsInChildren<Transform>())
        {

            if (mytransform.gameObject == gamepage.Objects)
            {
                continue;
            }

            if (mytransform.gameObject.layer == 10)
            {
                if (mytransform.gameObject.transform.position.x > gameObject.transform.position.x)
                {
                    // Squared distance keeps the same order as distance while avoiding a square
                    // root.
                    float weight = (mytransform.gameObject.transform.position - gameObject.transform.position).sqrMagnitude;
                    if (weight < minweight)
                    {
                        target = mytransform.gameObject;
                        minweight = weight;
                    }
                }
            }
        }

        if (target != null)
        {
            ConsoleLog.Log("Target: " + target.name);
        }

        FSpriteComponent spriteContainer = gameObject.GetComponent<FSpriteComponent>();
        sprite = spriteContainer.Sprite;
    }

    void Update()
    {
        if (target != null)
        {
            if (target.transform.position.x >= gameObject.transform.position.x)
            {

                Vector3 distancedir = ( target.transform.position - gameObject.transform.position);
                distancedir.Normalize();

                // Turns the velocity toward the target while keeping its current speed, changing
                // it by at most 20 per frame.
                SpeedDir = Vector3.MoveTowards(SpeedDir, distancedir*SpeedDir.magnitude, 20);
                SpeedDir.z = 0;

            }
        }

        gameObject.transform.position += new Vector3(SpeedDir.x * Time.smoothDeltaTime, SpeedDir.y * Time.smoothDeltaTime, 0);

        Vector3 speeddirnormalized = SpeedDir;
        speeddirnormalized.Normalize();

        // Acos gives 0 to 180 degrees from the x axis, and the sign flips for upward motion, so
        // heading (0.6, 0.8) gives -53 degrees.
        sprite.rotation = (Mathf.Acos(speeddirnormalized.x) * Mathf.Rad2Deg);
        if (speeddirnormalized.y > 0)
        {
            sprite.rotation = -sprite.rotation;
        }
    }
}
