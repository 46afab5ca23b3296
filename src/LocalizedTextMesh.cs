/*
 * Sets its required TextMesh's text to Language.Get(keyValue) in Awake; LocalizeTextMesh can be
 * called again with another key.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class LocalizedTextMesh : MonoBehaviour
{
    public string keyValue;

    public void Awake()
    {
		LocalizeTextMesh(keyValue);
	}

	public void LocalizeTextMesh(string keyValue)
	{
		// Only null is rejected; an empty key still goes to Language.Get.
		if (keyValue == null)
        {
			Debug.LogError("Please set the KeyValue that should be used for this TextMesh (" + name + ")");
			return;
		}
		
		TextMesh customText = gameObject.GetComponent<TextMesh>();

		customText.text = Language.Get(keyValue);
    }
}
