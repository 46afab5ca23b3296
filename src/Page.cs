/*
 * A display container that acts as the node tree for a PageComponent, forwarding its stage added
 * and removed notifications to that component by SendMessage before the base handling runs.
 */
using UnityEngine;

public class Page:FContainer,ISpriteContainer
{
	protected PageComponent component;

	public Page()
	{

	}

	public Page(PageComponent comp)
	{
		component = comp;
	}

	public PageComponent Component
	{
		get {return component;}
		set {component = value;}
	}

	public FSprite Sprite
	{
		get {return null;}
	}

	public FContainer Container
	{
		get {return this;}
	}

	public FContainer Parent
	{
		get {return container;}
		set { }
	}

	public override void HandleAddedToStage()
	{
		// The component must be set before the page reaches the stage, or this call throws.
		component.SendMessage("HandleAddedToStage");
		base.HandleAddedToStage();
	}

	public override void HandleRemovedFromStage()
	{
		component.SendMessage("HandleRemovedFromStage");
		base.HandleRemovedFromStage();
	}
}
