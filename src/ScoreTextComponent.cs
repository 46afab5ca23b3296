/*
 * Shows a floating score label. Start builds a white label from score, then tweens the object up
 * 60 units while fading the label from opaque to clear over one second. The object is destroyed
 * when the fade ends. Parent must be set before the object is disabled, because OnDisable removes
 * the container from it.
 */
using UnityEngine;

public class ScoreTextComponent : MonoBehaviour, ISpriteContainer
{
	protected FDFontLabel label;
	protected FContainer parent;
	protected FContainer container = new FContainer();
	protected Color color = new Color(1,1,1,1);
	public string score= "1000";
	
	public ScoreTextComponent ()
	{
	}

	public FSprite Sprite
	{
		get
		{
			return null;
		}
	}

	public FContainer Container
	{
		get
		{
			return container;
		}
	}

	public FContainer Parent
	{
		get
		{
			return parent;
		}

		set
		{
			parent = value;
			parent.AddChild(container);
		}
	}

	protected void Start()
	{
		label = new FDFontLabel ("VAGRoundedBT", score, 32*Main.Instance.SpriteScale);
		label.color = Color.white;
		label.anchorX = 0.5f;
		label.anchorY = 0.0f;
		container.SetPosition(gameObject.transform.position.x, gameObject.transform.position.y + gameObject.transform.position.z);
		container.AddChild(label);
		container.isVisible = true;

		iTween.MoveTo(gameObject, iTween.Hash("position",gameObject.transform.position + new Vector3(0f,60f,0f),"easetype",iTween.EaseType.linear));
		// iTween calls UpdateAlpha on each step and onfadecomplete at the end by method name, so
		// both names must stay as they are.
		iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 1.0f, "easetype", iTween.EaseType.linear, "onupdate", "UpdateAlpha", "oncomplete", "onfadecomplete"));
		
	}
	
	public void OnDisable()
	{
		iTween.Stop(gameObject);
		container.RemoveChild(label);
		parent.RemoveChild(container);
	}

	protected void onfadecomplete()
	{
		Destroy (gameObject);
	}

	private void UpdateAlpha(float a)
	{
		label.color = new Color (label.color.r,label.color.g,label.color.b,a);
	}

	protected void Update()
	{
		// Moves the container along with the object as the upward tween runs.
		container.SetPosition(gameObject.transform.position.x, gameObject.transform.position.y);
	}

}
