/*
 * Shows a dimmed full-screen overlay with a centred, localized loading label, and swallows touches
 * while it is visible. Show and Close add and remove the nodes and the touch target, and hook
 * Update into the shared EventManager tick. Update fades the overlay alpha and unhooks itself once
 * half a second has passed.
 */
using UnityEngine;

public class LoadingScreen:FSingleTouchableInterface,FCapturedTouchableInterface
{
	protected FSprite overlay;
	protected FAnimatedSpriteInstance loadingsprite;
	protected FDFontLabel loadinglabel;

	protected float timer;
	protected float alpha;

	public LoadingScreen()
	{
		loadinglabel = new FDFontLabel("LuckiestGuy",Language.Get("Loading")+"...",42*Main.Instance.FontScale);
		loadinglabel.x = Futile.screen.halfWidth;
		loadinglabel.y = Futile.screen.halfHeight;

		overlay = new FSprite("bgblack.png");
		overlay.anchorX = 0;
		overlay.anchorY = 0;
		// The overlay starts 5 units outside the screen and is 10 units larger than it, so no
		// screen edge is left uncovered.
		overlay.x = -5;
		overlay.y = -5;
		overlay.width = Futile.screen.width+10;
		overlay.height = Futile.screen.height+10;
		overlay.alpha = 0.5f;
	}

	public void Show(float alpha = 0.5f)
	{
		timer = 0f;
		this.alpha = alpha;

		// Removing both nodes first stops repeated Show calls from adding duplicates, and
		// re-adding them in this order keeps the label above the overlay.
		Futile.stage.RemoveChild(loadinglabel);
		Futile.stage.RemoveChild(overlay);

		Futile.stage.AddChild(overlay);
		Futile.stage.AddChild(loadinglabel);

		Futile.touchManager.AddSingleTouchTarget(this);
		// Unsubscribing first stops a second Show from registering Update twice.
		EventManager.Instance.Update -= Update;
		EventManager.Instance.Update += Update;
	}

	public void Close()
	{
		timer = 0f;
		alpha = 0f;

		Futile.stage.RemoveChild(loadinglabel);
		Futile.stage.RemoveChild(overlay);
		Futile.touchManager.RemoveSingleTouchTarget(this);
		EventManager.Instance.Update -= Update;
		EventManager.Instance.Update += Update;
	}

	protected void Update(float dt)
	{
		timer += dt;

		if(timer>=0.5f)
		{
			overlay.alpha = alpha;
			EventManager.Instance.Update -= Update;

			if(alpha==0f)
			{
				Futile.stage.RemoveChild(overlay);
			}
		}
		else
		{
			// The fade is linear over 0.5 seconds: with alpha 0.5 and timer 0.25, the overlay
			// alpha is Lerp(0, 0.5, 0.5) = 0.25.
			overlay.alpha = Mathf.Lerp(0f,alpha,timer*2f);
		}
	}

	public void Release()
	{
		Close();
	}

	#region TouchInterface implementation

	public int touchPriority {
		get {return overlay.depth;}
	}

	public bool HandleSingleTouchBegan(FTouch touch)
	{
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
