/*
 * Invokes OnDisableEvent, if it is set, from OnDestroy, so the event fires when the object is
 * destroyed.
 */
using UnityEngine;

public class OnDisableComponent : MonoBehaviour
{
    public SimpleDelegate OnDisableEvent;

    private void Destroy()
    {
        Object.Destroy(gameObject);
    }

    protected void OnDestroy()
    {
        if (OnDisableEvent != null)
        {
            OnDisableEvent.Invoke();
        }
    }
}
