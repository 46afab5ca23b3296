/*
 * Destroys its object on the first frame its world x falls below -200.
 */
using UnityEngine;
public class DestroyPolicyComponent : MonoBehaviour
{
	void Update () 
	{
		if (gameObject.transform.position.x < -200)
		{
			Object.Destroy(gameObject);
		}
	}
}
