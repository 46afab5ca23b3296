/*
 * Moves its object along a bouncing throw from one point to another. Throw splits the total time
 * evenly over the bounces and subscribes to the logic step. Each step moves x and y along the
 * whole path and lifts z on a sine arch, halving the arch height after each bounce. When the last
 * bounce lands, it unsubscribes and raises OnThrowFinish.
 */
using UnityEngine;

public class ThrowableComponent : MonoBehaviour
{

    public event SimpleDelegate OnThrowFinish;

    public Vector3 from;
    public Vector3 to;

    public float height;
    public float time;

    public int numbounce;

    protected int current_bounce = 0;
    protected float current_time = 0;
    protected float current_height = 0;

    public void OnDisable()
    {
        EventManager.Instance.StepLogic -= ThrowUpdate;
    }

    public void Throw(Vector3 from, Vector3 to, float height, float time, int numbounce = 1)
    {
        this.numbounce = numbounce;
        this.from = from;
        this.to = to;
        this.height = height;
        // From here on, time holds the length of one bounce, so a total of 2 seconds over 4
        // bounces gives 0.5.
        this.time = time / numbounce;

        current_bounce = 0;
        current_time = 0;
        current_height = 0;

        EventManager.Instance.StepLogic += ThrowUpdate;
    }

    protected void ThrowUpdate(float dt)
    {
        current_time += dt;

        float t = Mathf.Clamp01(current_time/time);
        float h = Mathf.Sin(t * Mathf.PI);

        // This is progress over the whole path, so halfway through bounce 1 of 2 gives (1 + 0.5) /
        // 2 = 0.75.
        float x = Mathf.Lerp(from.x, to.x, (current_bounce + t) / numbounce);
        float y = Mathf.Lerp(from.y, to.y, (current_bounce + t) / numbounce);

        // z peaks at height in the middle of a bounce and returns to current_height at each
        // landing, because sin is 0 at t 0 and at t 1.
        float z = current_height + height * h;

        gameObject.transform.position = new Vector3(x, y, z);

        if (current_time >= time)
        {
            current_bounce++;
            if (current_bounce < numbounce)
            {
                // Carries the overshoot into the next bounce so the total duration is kept.
                current_time -= time;
                height /= 2;
            }
            else
            {
                EventManager.Instance.StepLogic -= ThrowUpdate;

                if (OnThrowFinish != null)
                {
                    OnThrowFinish();
                }
            }
        }



    }
}
