/*
 * Gives a GameObject a Futile container that follows its transform, mapping world x to screen x
 * and y plus z to screen y. Depth is sorted by -(y+z). At Start, the container attaches to the
 * parent object's sprite container unless something has already placed it. Disabling detaches the
 * container, and enabling reattaches it to the same container.
 */
using UnityEngine;

public class FSpriteContainerComponent : MonoBehaviour, ISpriteContainer
{
	protected FContainer parent;
	protected FContainer container= new FContainer();
	protected FContainer disabledfrom;
	
	public FSpriteContainerComponent ()
	{
	}

	/// <summary>
	/// This component has no sprite of its own, so users of ISpriteContainer get null here.
	/// </summary>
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
			if(parent != null)
			{
				parent.RemoveChild(container);
			}
			parent = value;
			parent.AddChild(container);
		}
	}

	protected void Awake()
	{
		// Stays hidden until Start positions it with the y plus z mapping.
		container.isVisible = false;
		container.SetPosition(gameObject.transform.position);
	}

	public void Start()
	{
		ISpriteContainer parentSpritecontainer = gameObject.transform.parent.gameObject.GetComponent(typeof(ISpriteContainer)) as ISpriteContainer;
		if( container.container == null && parentSpritecontainer != null)
		{
			parentSpritecontainer.Container.AddChild(container);
		}
		container.SetPosition(gameObject.transform.position.x, gameObject.transform.position.y + gameObject.transform.position.z);
		container.isVisible = true;
	}

	protected void OnEnable()
	{
		// Back into the container that OnDisable took it from.
		if(disabledfrom != null)
			disabledfrom.AddChild(container);
	}

	public void OnDisable()
	{
		disabledfrom = container.container;
		container.RemoveFromContainer();
	}

	protected void Update()
	{
		// An object at y 10 gets sortZ -10, which is higher than -50 for an object at y 50.
		container.sortZ = -gameObject.transform.position.y - gameObject.transform.position.z;
		container.SetPosition(gameObject.transform.position.x, gameObject.transform.position.y+gameObject.transform.position.z);
	}
}
