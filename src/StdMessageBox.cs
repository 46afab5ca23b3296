/*
 * A reusable modal message box, built once in the constructor as a grey overlay plus a centred
 * panel with styled text and Ok and Cancel buttons. Callers call Show with a layout name, then
 * SetText and SetActionOnButton to fill in the text and the button callbacks. Close removes the
 * box from the stage and raises OnClose. Show also plays a scale and fade pop animation and claims
 * all touches until Close.
 */
using System;
using UnityEngine;

public class StdMessageBox:MonoBehaviour,FSingleTouchableInterface,FCapturedTouchableInterface
{
	protected FSliceSprite background;
	protected FSprite greyoverlay;
	protected FPseudoHtmlText text;
	protected StdButton btnok;
	protected StdButton btncancel;

	protected System.Action OnOk;
	protected System.Action OnCancel;
	public event SimpleDelegate OnClose;

	/// <summary>
	/// container holds both the overlay and the panel; only popupcontainer is scaled and faded, so
	/// the overlay stays at a fixed alpha.
	/// </summary>
	protected FContainer container = new FContainer();
	protected FContainer popupcontainer = new FContainer();

	public StdMessageBox()
	{
		greyoverlay = new FSprite("bgblack.png");
		greyoverlay.anchorX = 0;
		greyoverlay.anchorY = 0;
		greyoverlay.x = -50;
		greyoverlay.y = -50;
		greyoverlay.width = Futile.screen.width+100;
		greyoverlay.height = Futile.screen.height+100;
		greyoverlay.alpha = 0.5f;
		container.AddChild(greyoverlay);

		background = new FSliceSprite("slice1.png",600f*Main.Instance.SpriteScale,330f*Main.Instance.SpriteScale,50f*Main.Instance.SpriteScale,50f*Main.Instance.SpriteScale,50f*Main.Instance.SpriteScale,50f*Main.Instance.SpriteScale);
		popupcontainer.AddChild(background);

		text = new FPseudoHtmlText("LuckiestGuy",(int)(32*Main.Instance.FontScale),"",new FTextParams(),500f,PseudoHtmlTextAlign.Center);

		text.x = 0f;
		text.y = 50*Main.Instance.SpriteScale;
		popupcontainer.AddChild(text);

		btnok = new StdButton(Language.Get("Ok"),"slicebtngreen.png","slicebtngreen.png", "LuckiestGuy", Color.white, 32, true);
		btncancel = new StdButton(Language.Get("Cancel"),"slicebtnorange.png","slicebtnorange.png", "LuckiestGuy", Color.white, 32, true);

		// The handlers read OnOk and OnCancel at release time, so later SetActionOnButton calls
		// take effect without re-subscribing.
		btnok.SignalRelease +=  (FButton button) =>
		{
			if(OnOk!=null) OnOk();
		};
		btncancel.SignalRelease +=  (FButton button) =>
		{
			if(OnCancel!=null) OnCancel();
		};

		btnok.SetPosition(-150*Main.Instance.SpriteScale,-100*Main.Instance.SpriteScale);
		btncancel.SetPosition(150*Main.Instance.SpriteScale,-100*Main.Instance.SpriteScale);

		popupcontainer.AddChild(btnok);
		popupcontainer.AddChild(btncancel);

		popupcontainer.SetPosition(Futile.screen.halfWidth,Futile.screen.halfHeight);

		container.AddChild(popupcontainer);
	}

	public void Show(string anim = "")
	{
		// "simplemessage" centres Ok and hides Cancel; "stdmessagebox" shows both; any other name
		// keeps the layout left by the previous Show.
		if(anim=="simplemessage")
		{
			btnok.SetPosition(0,-100*Main.Instance.SpriteScale);
			btncancel.isVisible = false;
		}
		else if(anim=="stdmessagebox")
		{
			btnok.SetPosition(-125*Main.Instance.SpriteScale,-100*Main.Instance.SpriteScale);
			btncancel.isVisible = true;
		}

		Futile.stage.AddChild(container);

		StartPopAnim();
		Futile.touchManager.AddSingleTouchTarget(this);
	}

	public void Close()
	{
		iTween.Stop(gameObject);
		container.RemoveFromContainer();
		Futile.touchManager.RemoveSingleTouchTarget(this);

		if(OnClose!=null) OnClose();
	}

	public void SetActionOnButton(string btnname, string btntxt, System.Action a)
	{
		// Unknown button names are ignored; setting a button again replaces its earlier label and
		// action.
		if(btnname=="btnok")
		{
			btnok.label.text = btntxt;
			OnOk = a;
		}
		else if(btnname=="btncancel")
		{
			btncancel.label.text = btntxt;
			OnCancel = a;
		}
	}

	public void SetText(string field, string txt)
	{
		// The field argument is not used because there is one text node; the text is wrapped in a
		// black style tag.
		text.SetText("<style text-color='#000000'>"+txt+"</style>");
	}

	public void SetTextColor(string field, Color c)
	{

	}

	protected void StartPopAnim()
	{
		iTween.Stop(gameObject);
		// Stopping first keeps a repeated Show from stacking tweens; iTween delivers updates to
		// updatebump and updatealpha by method name.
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

	public void Release()
	{
		// After Release the container is empty, so the box has nothing left to show.
		Close();
		container.RemoveAllChildren();
	}

	#region TouchInterface implementation

	public int touchPriority {
		get {return container.depth;}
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
