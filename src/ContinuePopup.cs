/*
 * Builds and runs the modal shown when a run ends, offering to continue with one life after a
 * rewarded video, continue with five lives after an in-app purchase, or abandon. Awake builds the
 * display tree once: a dimming overlay plus the popup container, with the three buttons attached
 * to the popup GameObject. Show fills the score labels, attaches the tree to the stage, plays the
 * pop-in tween and registers for touches. A finished video from either ad network leads to
 * videoCb, which sets the submarine's health to 1 and schedules OnContinue for the next frame. A
 * successful purchase sets health to 5 and calls OnContinue directly. Continuing or abandoning
 * ends in Close, which destroys the owning GameObject and so triggers OnDestroy to drop the
 * ad-event subscriptions.
 */
using System;
using UnityEngine;
public class ContinuePopup : MonoBehaviour, FSingleTouchableInterface, FCapturedTouchableInterface
{	
    protected GameObject popup;
    protected FContainer popupcontainer;
    protected FSliceSprite background;
    /// <summary>
    /// Root node that Show adds to the stage. It is built at field initialisation, so it exists
    /// before Awake fills it. The overlay is added before the popup container, so the popup draws
    /// above the overlay.
    /// </summary>
    protected FContainer container = new FContainer();

    protected FSprite greyoverlay;

    protected StdButton btnMainMenu;
    protected StdButton btnVideo;
    protected StdButton btnPurchase;
    protected FDFontLabel labelscore;
    protected FDFontLabel labelbestscore;

	public System.Action OnContinue;
	public System.Action OnAbandon;

	/// <summary>
	/// Held in a field so that OnDestroy can remove the same delegate instance. A second lambda
	/// with the same body would be a different instance and would not unsubscribe.
	/// </summary>
	protected System.Action<ChartboostSDK.CBLocation, int> rewardedVideoCb;
		
	public void Awake()
	{
		// The popup GameObject is a child of this component's object and is centred on screen.
		// Sprites go into its sprite container. The buttons below are attached to the GameObject
		// itself.
		popup = EntityFactory.CreateSpriteContainerGameObject(gameObject, "ContinuePopup");
		popupcontainer = popup.GetSpriteContainer();
		popup.transform.position = new Vector2(Futile.screen.halfWidth,Futile.screen.halfHeight);
		
        // The overlay is anchored at its corner and sized 50 larger than the screen in each
        // dimension at offset -25, so it reaches 25 units past every edge. For example, a 1024x768
        // screen gets a 1074x818 sprite.
        greyoverlay = new FSprite("bgblack.png");
        greyoverlay.anchorX = 0;
        greyoverlay.anchorY = 0;
        greyoverlay.x = -25;
        greyoverlay.y = -25;
        greyoverlay.width = Futile.screen.width+50;
        greyoverlay.height = Futile.screen.height+50;
        greyoverlay.alpha = 0.5f;
        container.AddChild(greyoverlay);
		
        container.AddChild(popupcontainer);

        background = new StdSlice("slice1.png", 700, 500, 50);
        popupcontainer.AddChild(background);

        // The thin strip is 40 narrower than the 700x500 background and sits behind the score
        // labels.
        FSliceSprite blackoverlay = new StdSlice("sliceblackoverlay.png", 700 - 40, 130 , 50);
        blackoverlay.alpha = 0.1f;
        // Positions are authored for a base resolution and multiplied by SpriteScale; font sizes
        // below by FontScale.
        blackoverlay.y = 170 * Main.Instance.SpriteScale;
        popupcontainer.AddChild(blackoverlay);

        // Both decals use the same image with opposite horizontal anchors: the left one ends at
        // x=0, and the mirrored right one starts there. Together they form a symmetric pair below
        // the centre.
        FSprite leftdecal = new FSprite("menudecal.png");
        leftdecal.y = -230 * Main.Instance.SpriteScale;
        leftdecal.anchorX = 1;
        leftdecal.anchorY = 0;
        leftdecal.scale = 0.7f;
        popupcontainer.AddChild(leftdecal);
		
        FSprite rightdecal = new FSprite("menudecal.png");
        rightdecal.y = -230 * Main.Instance.SpriteScale;
        rightdecal.anchorX = 0;
        rightdecal.anchorY = 0;
        rightdecal.Mirror = true;
        rightdecal.scale = 0.7f;
        popupcontainer.AddChild(rightdecal);


        // The score labels start as "0"; Show overwrites them.
        labelscore = new FDFontLabel("LuckiestGuy", "0", 54 * Main.Instance.FontScale);
        labelscore.color = Color.black;
        labelscore.SetPosition(0,200 * Main.Instance.SpriteScale);
        popupcontainer.AddChild(labelscore);

        FDFontLabel labelbest = new FDFontLabel("LuckiestGuy", Language.Get("BEST"), 24 * Main.Instance.FontScale);
        labelbest.color = ColorTools.ColorFromHexa(0x403c3f);
        labelbest.SetPosition(0 * Main.Instance.SpriteScale,160 * Main.Instance.SpriteScale);
        popupcontainer.AddChild(labelbest);

		labelbestscore = new FDFontLabel("LuckiestGuy", "0", 32 * Main.Instance.FontScale);
        labelbestscore.color = ColorTools.ColorFromHexa(0x403c3f);
        labelbestscore.SetPosition(0 * Main.Instance.SpriteScale,130 * Main.Instance.SpriteScale);
        popupcontainer.AddChild(labelbestscore);


        // The video button sits left of centre, the purchase button right of centre and abandon
        // below. Each handler is hooked to the button's release signal inside
        // CreateButtonGameObject.
        EntityFactory.CreateButtonGameObject(popup, new Vector2(-150 * Main.Instance.SpriteScale,0 * Main.Instance.SpriteScale), OnBtnVideo, Language.Get("Get 1 Free Life and Continue"), "slicebtngreen.png", "slicebtngreen.png", "LuckiestGuy", Color.white, Color.white, 32, true, 250, 180);
        EntityFactory.CreateButtonGameObject(popup, new Vector2(150 * Main.Instance.SpriteScale,0 * Main.Instance.SpriteScale), OnBtnPurchase, Language.Get("Get 5 Free Life and Continue"), "slicebtnturquoise.png", "slicebtnturquoise.png", "LuckiestGuy", Color.white, Color.white, 32, true, 250, 180);

        EntityFactory.CreateButtonGameObject(popup, new Vector2(0 * Main.Instance.SpriteScale, -170 * Main.Instance.SpriteScale), OnBtnAbandon, Language.Get("Abandon"), "slicebtnorange.png", "slicebtnorange.png", "LuckiestGuy", Color.white, Color.white, 32, true, 250, 100);


    // Completion from either network ends in videoCb, so the reward does not depend on which
    // network played the ad.
    Vungle.onAdEndedEvent += videoCb;
    
    Vungle.onAdStartedEvent += () => {
        ConsoleLog.Log("Vungle video started");};

     // The location and reward amount from the Chartboost callback are ignored.
     rewardedVideoCb = (ChartboostSDK.CBLocation l, int reward) => {
       videoCb();
    };
     ChartboostSDK.Chartboost.didCompleteRewardedVideo += rewardedVideoCb;

		
	}
	/// <summary>
	/// Removes the handlers that point at this instance, so a video finishing after the popup is
	/// gone does not call videoCb on it.
	/// </summary>
	public void OnDestroy()
	{
		Vungle.onAdEndedEvent -= videoCb;
		ChartboostSDK.Chartboost.didCompleteRewardedVideo -= rewardedVideoCb;
	}
	/// <summary>
	/// Close runs before OnAbandon, so the listener sees the popup already detached from the stage
	/// and touch manager.
	/// </summary>
	public void OnBtnAbandon()
    {
        FlurryAgent.Instance.logEvent("OnBtnAbandon");
        GoogleAnalytics.LogEvent("OnBtnAbandon", string.Empty, string.Empty);
        Close();
        if(OnAbandon != null)
            OnAbandon();
	}
	/// <summary>
	/// Music is paused before the ad and resumed in videoCb when it ends. Vungle is tried first,
	/// then Chartboost at the "ContinueVideo" location. If neither has an ad, a message box
	/// explains this, music resumes and the popup stays open so the player can still choose.
	/// </summary>
	public void OnBtnVideo()
    {
		FlurryAgent.Instance.logEvent("OnContinueVideo");
        GoogleAnalytics.LogEvent("OnContinueVideo", string.Empty, string.Empty);
        MusicManager.Instance.PauseMusic();
   		if (Vungle.isAdvertAvailable())
   		{
   			ConsoleLog.Log("Vungle Start Video");
   			Vungle.displayAdvert();
		}
		else if (ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.locationFromName("ContinueVideo")))
        {
			ConsoleLog.Log("Chartboost Start Video");
    	    ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.locationFromName("ContinueVideo"));
        }
        else
        {
    		Main.Instance.MessageBox.Show("simplemessage");
    		Main.Instance.MessageBox.SetText("txt", Language.Get("No offers available for the moment, try again later"));
    		Main.Instance.MessageBox.SetActionOnButton("btnok", Language.Get("Ok"), () => {
    			Main.Instance.MessageBox.Close();
    		});
            MusicManager.Instance.ResumeMusic();
		
    	}
	}
	public void OnBtnPurchase()
    {
		FlurryAgent.Instance.logEvent("OnContinuePurchase");
        GoogleAnalytics.LogEvent("OnContinuePurchase", string.Empty, string.Empty);


		ConsoleLog.Log("OnBtnPurchase");
		// The product id is the platform prefix plus "fivelives". Any result other than Succeeded
		// is treated as a failure and offers a retry.
		IAP.Instance.Buy(Main.Instance.iapprefix + "fivelives", (tr)=>{ 
			
			switch (tr)
			{
				case IAP.eTransactionResult.Succeeded :
				
					GamePage gamepage  = Main.Instance.Gamepage.GetComponent<GamePage>();
					SubmarineComponent submarinecomp = gamepage.Submarine.GetComponent<SubmarineComponent>();
					// Success gives five lives and clears the interstitial flag in Data, then
					// continues and closes.
					submarinecomp.health = 5;
					Data.interstitialads = false;
					ConsoleLog.Log("OnContinue 5 life");
					OnContinue();
					Close();
					break;
				default:
					// The retry box is opened on the next Update tick rather than inside the store
					// callback. OK restarts the whole purchase; Cancel closes and abandons, as the
					// Abandon button does.
					EventManager.Instance.InvokeNextFrame(() => {
						Main.Instance.MessageBox.Show("stdmessagebox");
						Main.Instance.MessageBox.SetText("txt", "Purchase Failed, Try again?");
						Main.Instance.MessageBox.SetActionOnButton("btnok", "Ok", () => {
							Main.Instance.MessageBox.Close();
							OnBtnPurchase();
						});
						Main.Instance.MessageBox.SetActionOnButton("btncancel", "Cancel", () => {
							Main.Instance.MessageBox.Close();
							Close();
                            if(OnAbandon != null)
                                OnAbandon();
						});
					});
			
					break;
			}
		});
	}
	/// <summary>
	/// Handles a finished rewarded video from either network. It closes the popup first and grants
	/// a life only when a continue listener is set.
	/// </summary>
	protected void videoCb()
	{
		MusicManager.Instance.ResumeMusic();
		ConsoleLog.Log("videoCb");
		Close();
		if(OnContinue != null)
		{
			GamePage gamepage  = Main.Instance.Gamepage.GetComponent<GamePage>();
			SubmarineComponent submarinecomp = gamepage.Submarine.GetComponent<SubmarineComponent>();
			submarinecomp.health = 1;
			ConsoleLog.Log("OnContinue 1 life");
			// InvokeNextFrame receives the delegate as it is now, so clearing the field afterwards
			// does not cancel it. Clearing it makes any later completion event skip the health
			// change and the second continue.
			EventManager.Instance.InvokeNextFrame(OnContinue);
			OnContinue = null;
		}
	}
	/// <summary>
	/// Scores are shown in metres: a score of 120 becomes "120m".
	/// </summary>
	public void Show(int score,int bestscore)
    {
        labelscore.text = score + "m";
        labelbestscore.text = bestscore + "m";
		Futile.stage.AddChild(container);
        StartPopAnim();
        Futile.touchManager.AddSingleTouchTarget(this);
    }
	/// <summary>
	/// Tweens are stopped first so updatebump and updatealpha are not called on a popup being torn
	/// down. The GameObject is then destroyed, which also runs OnDestroy.
	/// </summary>
	public void Close()
    {
        iTween.Stop(this.gameObject);
		container.RemoveFromContainer();
        Futile.touchManager.RemoveSingleTouchTarget(this);
		Destroy(this.gameObject);
	}
	/// <summary>
	/// Also empties the container after closing.
	/// </summary>
	public void Release()
    {
		Close();
        container.RemoveAllChildren();
    }

	/// <summary>
	/// Two parallel 0.5 s tweens run on this GameObject: scale from 0.8 to 1 with an elastic ease,
	/// and alpha from 0 to 1. Both ignore time scale, so they animate even while the game is paused
	/// that way. iTween calls the onupdate methods by name, so renaming updatebump or updatealpha
	/// breaks the animation.
	/// </summary>
	protected void StartPopAnim()
	{
		iTween.Stop(this.gameObject);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", .8f, "to", 1f, "onupdate", "updatebump", "time", .5f, "easetype", iTween.EaseType.easeOutElastic,"ignoretimescale",true));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", .5f, "easetype", iTween.EaseType.easeOutSine, "onupdate", "updatealpha","ignoretimescale",true));

	}

	protected void updatebump(float value)
    {
        popupcontainer.scale = value;
    }
    protected void updatealpha(float value)
    {
        popupcontainer.alpha = value;
    }


    // FSingleTouchable
    public bool HandleSingleTouchBegan(FTouch touch)
    {
        // Returning true takes every touch that reaches this target. The other handlers do nothing
        // with it, so touches on the overlay are absorbed.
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
    public int touchPriority
    {
        get
        {
            // Touch priority follows the container's draw depth.
            return container.depth;
        }
    }
}
