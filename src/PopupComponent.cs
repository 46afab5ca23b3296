/*
 * Base for modal popups. Show builds a centred popup GameObject with a nine-slice panel, corner
 * decals and a close button, puts a grey overlay behind it on the page, adds the page to the stage
 * and plays a scale and fade-in. AddChild and RemoveChild are redirected into the popup's
 * container, so subclass content animates with the panel. Close tears everything down and destroys
 * both the popup and this GameObject, so each instance is shown once.
 */
using UnityEngine;

public class PopupComponent:PageComponent,FSingleTouchableInterface,FCapturedTouchableInterface
{
	protected FSprite greyoverlay;
	protected FContainer popupcontainer;
	protected GameObject popup;

	public PopupComponent()
	{
		page.Component = this;
	}
	
	public GameObject Popup
	{
		get {return popup;}
	}

	/// <summary>
	/// Only valid after Show, which creates popupcontainer.
	/// </summary>
	public override void AddChild(FNode node)
	{
		popupcontainer.AddChild(node);
	}

	public override void RemoveChild(FNode node)
	{
		popupcontainer.RemoveChild(node);
	}

	private void OnBtnBack()
	{
		Close();
	}

	public void Show(Vector2 size)
	{
		popup = EntityFactory.CreateSpriteContainerGameObject(gameObject, "Popup", new Vector3());
		popupcontainer = popup.GetSpriteContainer();

		popup.transform.position = new Vector2(Futile.screen.halfWidth, Futile.screen.halfHeight);
		Vector2 sizeh = size/2f;

		greyoverlay = new FSprite("bgblack.png");
		greyoverlay.anchorX = 0;
		greyoverlay.anchorY = 0;
		greyoverlay.x = -25;
		greyoverlay.y = -25;
		greyoverlay.width = Futile.screen.width+50;
		greyoverlay.height = Futile.screen.height+50;
		greyoverlay.alpha = 0.5f;
		// The overlay goes straight onto the page, not into popupcontainer, so the pop animation
		// does not scale or fade it.
		page.AddChild(greyoverlay);

		// The size arrives in screen units and is divided by SpriteScale before it is passed to
		// StdSlice.
		StdSlice slice = new StdSlice("slice1.png",size.x/Main.Instance.SpriteScale,size.y/Main.Instance.SpriteScale,50);
		popupcontainer.AddChild(slice);

		FContainer popupcontent = new FContainer();
		FSprite clouddecalright2 = new FSprite("menudecal.png");
		clouddecalright2.y = sizeh.y;
		clouddecalright2.anchorX = 1f;
		clouddecalright2.anchorY = 1f;
		// Decals are scaled by the popup's half-width over the screen's: an 800-wide popup on a
		// 1600-wide screen gives 400 / 800 = 0.5.
		clouddecalright2.scale = sizeh.x/Futile.screen.halfWidth;
		popupcontent.AddChild(clouddecalright2);

		FSprite clouddecalleft2 = new FSprite("menudecal.png");
		clouddecalleft2.y = sizeh.y;
		clouddecalleft2.anchorX = 0f;
		clouddecalleft2.anchorY = 1f;
		clouddecalleft2.Mirror = true;
		clouddecalleft2.scale = sizeh.x/Futile.screen.halfWidth;
		popupcontent.AddChild(clouddecalleft2);

		FSprite clouddecalright = new FSprite("menudecal.png");
		clouddecalright.y = -sizeh.y;
		clouddecalright.anchorX = 1f;
		clouddecalright.anchorY = 0f;
		clouddecalright.scale = sizeh.x/Futile.screen.halfWidth;
		popupcontent.AddChild(clouddecalright);

		FSprite clouddecalleft = new FSprite("menudecal.png");
		clouddecalleft.y = -sizeh.y;
		clouddecalleft.anchorX = 0f;
		clouddecalleft.anchorY = 0f;
		clouddecalleft.Mirror = true;
		clouddecalleft.scale = sizeh.x/Futile.screen.halfWidth;
		popupcontent.AddChild(clouddecalleft);

		popupcontainer.AddChild(popupcontent);
		page.AddChild(popupcontainer);

		EntityFactory.CreateButtonGameObject(popup, new Vector2(sizeh.x-40f*Main.Instance.SpriteScale,sizeh.y-40f*Main.Instance.SpriteScale), OnBtnBack, "", "btnclose.png","btnclose.png","LuckiestGuy",Color.white,Color.black,24,false,250f,100f);

		Futile.stage.AddChild(page);

		StartPopAnim();
		Futile.touchManager.AddSingleTouchTarget(this);
	}

	public void Close()
	{
		// Stopping the tweens first means no further update callbacks reach popupcontainer once it
		// is removed.
		iTween.Stop(gameObject);
		page.RemoveAllChildren();
		page.RemoveFromContainer();
		Futile.touchManager.RemoveSingleTouchTarget(this);

		Destroy(popup);
		Destroy(gameObject);
	}

	protected void StartPopAnim()
	{
		iTween.Stop(gameObject);
		// iTween calls updatebump and updatealpha by name, so those method names must not change;
		// ignoretimescale keeps the animation running when Time.timeScale is 0.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.8f, "to", 1f, "onupdate", "updatebump", "time", 0.5f,"easetype",iTween.EaseType.easeOutElastic, "ignoretimescale",true));
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f,"easetype",iTween.EaseType.easeOutSine,"onupdate", "updatealpha", "ignoretimescale",true));
	}

	protected void updatebump(float value)
	{
		popupcontainer.scale = value;
	}

	protected void updatealpha(float value)
	{
		popupcontainer.alpha = value;
	}


	#region TouchInterface implementation

	public int touchPriority {
		get {return page.depth;}
	}

	public bool HandleSingleTouchBegan(FTouch touch)
	{
		// Claims every touch, so nothing under the popup reacts.
		return true;
	}

	public void HandleSingleTouchMoved(FTouch touch)
	{
	}

	public void HandleSingleTouchEnded(FTouch touch)
	{
	}

	public void HandleSingleTouchCanceled(FTouch touch)
	{
	}

	#endregion
}
