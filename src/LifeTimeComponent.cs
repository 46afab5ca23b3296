/*
 * Destroys its object after lifetime seconds, counting down on the shared logic step only while
 * the component is enabled.
 */
using UnityEngine;

public class LifeTimeComponent : MonoBehaviour
{
    public float lifetime = 10.0f;

    protected void OnEnable()
    {
        EventManager.Instance.StepLogic += OnStepLogic;
    }

    protected void OnDisable()
    {
        EventManager.Instance.StepLogic -= OnStepLogic;
    }

    protected void OnStepLogic(float dt)
    {
        lifetime -= Time.smoothDeltaTime;
        if (lifetime <= 0)
        {
            Object.Destroy(gameObject);
            // Unsubscribes at once, since Destroy only takes effect later in the frame.
            EventManager.Instance.StepLogic -= OnStepLogic;
        }
    }
}
