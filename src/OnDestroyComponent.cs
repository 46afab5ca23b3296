/*
 * Invokes OnDestroyEvent, if it is set, when Unity destroys the object.
 */
using UnityEngine;

public class OnDestroyComponent : MonoBehaviour
{
    public SimpleDelegate OnDestroyEvent;

    private void Destroy()
    {
        Object.Destroy(gameObject);
    }

    protected void OnDestroy()
    {
        if (OnDestroyEvent != null)
        {
            OnDestroyEvent.Invoke();
        }
    }
}
