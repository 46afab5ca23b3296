/*
 * A Unity component that creates its Page in the constructor and links it back, exposes it as its
 * container, and routes AddChild and RemoveChild to it; subclasses may redirect those calls.
 */
using UnityEngine;

public class PageComponent:MonoBehaviour,ISpriteContainer
{
	public Page page;

	public PageComponent()
	{
		page = new Page();
		page.Component = this;
	}

	public FSprite Sprite
	{
		get {return null;}
	}

	public FContainer Container
	{
		get {return page;}
	}

	public FContainer Parent
	{
		get {return page.Parent;}
		set { }
	}

	public virtual void AddChild(FNode node)
	{
		page.AddChild(node);
	}

	public virtual void RemoveChild(FNode node)
	{
		page.RemoveChild(node);
	}
}
