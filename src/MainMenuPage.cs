/*
 * Builds and runs the submarine selection menu. Awake lays out the corner decals, a three by two
 * grid holding five submarine buttons with stats read from Data.SubDatas, an unlock-all button, a
 * highscore readout, and leaderboard and options buttons. Unlock state lives in
 * Main.Instance.Profile.Dictionary under each submarine type's name, and HandleAddedToStage reads
 * it to show or hide the lock icons and to show the highscore. Pressing an unlocked submarine
 * loads data and switches to the game page, while pressing a locked one starts a purchase.
 * Successful purchases write the profile and call HandleAddedToStage to refresh, and
 * OnInitializationCompleted later overwrites the flags from the store's purchase counts.
 */
using System;
using System.Collections.Generic;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class MainMenuPage : PageComponent {
	/// <summary>
	/// Holds the sprite container that receives the grid children, placed at screen center so grid
	/// coordinates are relative to it.
	/// </summary>
	protected GameObject buttons;
	protected List<GameObject> listbuttons = new List<GameObject>();
	/// <summary>
	/// One lock sprite per submarine, filled in loop order, so index i belongs to SubmarineType i;
	/// HandleAddedToStage depends on that match.
	/// </summary>
	protected List<FSprite> lockicons = new List<FSprite>();
	protected FDFontLabel lblhighscore;
	
	/// <summary>
	/// Indexed by submarine index 0 to 4, so it needs at least five entries; it tints both the
	/// button and its name label.
	/// </summary>
	protected Color[] btncolors = new Color[] {
		ColorTools.ColorFromHexa(0xFCC336),
		ColorTools.ColorFromHexa(0x22B09A),
		ColorTools.ColorFromHexa(0xE6433C),
		ColorTools.ColorFromHexa(0xE77E23),
		ColorTools.ColorFromHexa(0x26B7C8),
	};
	
	/// <summary>
	/// Entry i is the image drawn on button i, so this order alone decides which image goes with
	/// which type.
	/// </summary>
	protected string[] subsprites = new string[]{
		"Sub01.png",
		"Sub03.png",
		"Sub02.png",
		"Sub04.png",
		"Sub05.png",
	};
	
	private static Action ee;
	
	// Constructor
	
	public MainMenuPage()
	{
	}
	
	// Component Implementation
	
	public void Awake()
	{
		// The handler calls HandleAddedToStage, which uses lblhighscore and lockicons, so it needs
		// the rest of Awake to have built them before it runs.
		Unibiller.onBillerReady+= OnInitializationCompleted;
		
		// Corner decals
		FContainer cornerdecalcontainer = new FContainer();
		// The container sits at screen center, so a child y of plus or minus halfHeight lands on
		// the top or bottom edge; anchorX picks which side of the center line each decal extends
		// to, and Mirror flips the two with anchorX 0.
		cornerdecalcontainer.x = Futile.screen.halfWidth;
		cornerdecalcontainer.y = Futile.screen.halfHeight;
		
		FSprite cornerdecaltopr = new FSprite("menudecal.png");
		cornerdecaltopr.y = Futile.screen.halfHeight;
		cornerdecaltopr.anchorX = 1;
		cornerdecaltopr.anchorY = 1;
		cornerdecalcontainer.AddChild(cornerdecaltopr);
		
		FSprite cornerdecaltopl = new FSprite("menudecal.png");
		cornerdecaltopl.y = Futile.screen.halfHeight;
		cornerdecaltopl.anchorX = 0;
		cornerdecaltopl.anchorY = 1;
		cornerdecaltopl.Mirror = true;
		cornerdecalcontainer.AddChild(cornerdecaltopl);
		
		FSprite cornerdecalbtml = new FSprite("menudecal.png");
		cornerdecalbtml.y = -Futile.screen.halfHeight;
		cornerdecalbtml.anchorX = 1;
		cornerdecalbtml.anchorY = 0;
		cornerdecalcontainer.AddChild(cornerdecalbtml);
		
		FSprite cornerdecalbtmr = new FSprite("menudecal.png");
		cornerdecalbtmr.y = -Futile.screen.halfHeight;
		cornerdecalbtmr.anchorX = 0;
		cornerdecalbtmr.anchorY = 0;
		cornerdecalbtmr.Mirror = true;
		cornerdecalcontainer.AddChild(cornerdecalbtmr);
		
		AddChild(cornerdecalcontainer);
		
		buttons = EntityFactory.CreateSpriteContainerGameObject(gameObject,"Buttons",new Vector3());
		FContainer buttonscontainer = buttons.GetSpriteContainer();
		// Centers the grid on screen, lowered by 35 scaled units to leave room for the title
		// label.
		buttons.transform.position = new Vector2(Futile.screen.halfWidth,Futile.screen.halfHeight-35f*Main.Instance.SpriteScale);
		AddChild(buttonscontainer);
		
		FDFontLabel selectlabel = new FDFontLabel("LuckiestGuy",Language.Get("SELECT YOUR SUBMARINE"),40*Main.Instance.FontScale);
		selectlabel.color = new Color(0f,0f,0f,0.75f);
		selectlabel.SetPosition(Futile.screen.halfWidth,Futile.screen.height-40*Main.Instance.SpriteScale);
		AddChild(selectlabel);
		
		// Buttons
		FAtlasElement elt = Futile.atlasManager.GetElementWithName("btnSubmarine.png");
		// Each cell is 10% larger than the button art, which leaves a gap between buttons; the
		// grid is three columns by two rows.
		float btnwidth = elt.sourceSize.x*1.1f;
		float btnheight =elt.sourceSize.y*1.1f;
		float gridwidth = btnwidth*3f;
		float gridheight = btnheight*2f;
		
		#region Submarines
		for(int i = 0; i < 5; i++)
		{
			Vector2 pos = new Vector2();
			// Column is i%3 and row is i/3, centered on the container. For example, i=0 gives
			// x=-btnwidth and y=+btnheight/2, and i=4 gives x=0 and y=-btnheight/2; the sixth cell
			// (x=+btnwidth, second row) stays empty and is used by the highscore and the small
			// buttons.
			pos.x = btnwidth*(i%3)-gridwidth/2+btnwidth/2;
			pos.y = -(btnheight*(i/3))+gridheight/2-btnheight/2;
			
			FSprite shadow = new FSprite("btnSubmarine.png");
			// The shadow is a 25% black copy of the button art, offset 8 scaled units right and
			// down.
			shadow.SetPosition(pos + new Vector2(8f*Main.Instance.SpriteScale,-8f*Main.Instance.SpriteScale));
			shadow.color = new Color(0f,0f,0f,0.25f);
			buttonscontainer.AddChild(shadow);
			
			// A new local is declared on each pass so each delegate captures its own type;
			// capturing the loop variable i would give every delegate its final value of 5.
			SubmarineType subtype = (SubmarineType)i;
			GameObject btn = EntityFactory.CreateButtonGameObject(buttons,pos,delegate{
				// A submarine counts as unlocked only if its key exists and is true, so a missing
				// key is treated as locked.
				if(Main.Instance.Profile.Dictionary.ContainsKey(subtype.ToString()) && Main.Instance.Profile.Dictionary.GetFieldValue(subtype.ToString(),false))
				{
					// The loading screen stays up while the Data.WebLoad coroutine runs; its
					// callback sets the chosen submarine, logs the play, changes page and then
					// closes the loading screen.
					Main.Instance.Loadingscreen.Show(1f);
					Main.Instance.StartCoroutine(Data.WebLoad(delegate{
						GamePage gp = Main.Instance.Gamepage.GetComponent<GamePage>();
						gp.CurrentSubmarine = subtype;
						
						FlurryAgent.Instance.logEvent("Play", new Dictionary<string, string>{
							{"submarine",subtype.ToString()}
						});
						GoogleAnalytics.LogEvent("Play","submarine",subtype.ToString());
						
						Main.Instance.GoToPage(Main.Instance.Gamepage,PageTransitionType.Immediate);
						Main.Instance.Loadingscreen.Close();
					}));
				}
				else
				{
					UnlockSubmarine(subtype);
				}
			},string.Empty,"btnSubmarine.png","btnSubmarine.png","LuckiestGuy",btncolors[i],Color.white,(int)(32*Main.Instance.FontScale),false,250f,100f);
			
			listbuttons.Add(btn);
			
			// Overlay, name, image, icons and stat labels are attached to the button's Btn node so
			// they move with the button.
			StdButtonComponent stdbtn = btn.GetComponent<StdButtonComponent>();
			// Sizes are divided by SpriteScale because StdSlice scales its own dimensions by it;
			// other children here use raw sourceSize.
			StdSlice whiteover = new StdSlice("slicewhiteoverlay.png",elt.sourceSize.x*0.9f/Main.Instance.SpriteScale,elt.sourceSize.y*0.45f/Main.Instance.SpriteScale,50f);
			whiteover.y = elt.sourceSize.y*0.2f;
			stdbtn.Btn.AddChild(whiteover);
			
			FDFontLabel lblsub = new FDFontLabel("LuckiestGuy",subtype.ToString(),24*Main.Instance.FontScale);
			lblsub.color = btncolors[i];
			lblsub.y = (elt.sourceSize.y*0.38f);
			stdbtn.Btn.AddChild(lblsub);
			
			FSprite subimage = new FSprite(subsprites[i]);
			subimage.y = (elt.sourceSize.y*0.15f);
			stdbtn.Btn.AddChild(subimage);
			
			FSprite lifeicon = new FSprite("lifeicon.png");
			lifeicon.x = -100f*Main.Instance.SpriteScale;
			lifeicon.y = -25f*Main.Instance.SpriteScale;
			stdbtn.Btn.AddChild(lifeicon);
			
			FSprite speedicon = new FSprite("speedicon.png");
			speedicon.x = -100f*Main.Instance.SpriteScale;
			speedicon.y = -50f*Main.Instance.SpriteScale;
			stdbtn.Btn.AddChild(speedicon);
			
			FSprite torpedoicon = new FSprite("torpedoicon.png");
			torpedoicon.x = -100f*Main.Instance.SpriteScale;
			torpedoicon.y = -75f*Main.Instance.SpriteScale;
			stdbtn.Btn.AddChild(torpedoicon);
			
			FSprite reloadicon = new FSprite("timericon.png");
			reloadicon.x = -100f*Main.Instance.SpriteScale;
			reloadicon.y = -100f*Main.Instance.SpriteScale;
			stdbtn.Btn.AddChild(reloadicon);
			
			FDFontLabel lblLives = new FDFontLabel("LuckiestGuy",Language.Get("LIVES"),18*Main.Instance.FontScale);
			lblLives.x = -75f*Main.Instance.SpriteScale;
			lblLives.y = -(25*Main.Instance.SpriteScale);
			lblLives.alignment = FLabelAlignment.Left;
			stdbtn.Btn.AddChild(lblLives);
			
			FDFontLabel lblSpeed = new FDFontLabel("LuckiestGuy",Language.Get("SPEED"),18*Main.Instance.FontScale);
			lblSpeed.x = -75f*Main.Instance.SpriteScale;
			lblSpeed.y = -(50*Main.Instance.SpriteScale);
			lblSpeed.alignment = FLabelAlignment.Left;
			stdbtn.Btn.AddChild(lblSpeed);
			
			FDFontLabel lblTorpedo = new FDFontLabel("LuckiestGuy",Language.Get("TORPEDO"),18*Main.Instance.FontScale);
			lblTorpedo.x = -75f*Main.Instance.SpriteScale;
			lblTorpedo.y = -(75*Main.Instance.SpriteScale);
			lblTorpedo.alignment = FLabelAlignment.Left;
			stdbtn.Btn.AddChild(lblTorpedo);
			
			FDFontLabel lblReload = new FDFontLabel("LuckiestGuy",Language.Get("RELOAD"),18*Main.Instance.FontScale);
			lblReload.x = -75f*Main.Instance.SpriteScale;
			lblReload.y = -(100*Main.Instance.SpriteScale);
			lblReload.alignment = FLabelAlignment.Left;
			stdbtn.Btn.AddChild(lblReload);
			
			// Stats are looked up by the type's name.
			Dictionary<string,object> subdata = Data.SubDatas[subtype.ToString()] as Dictionary<string,object>;
			
			float speed = subdata.GetFieldValue("Speed",0);
			int life = subdata.GetFieldValue("Life",0);
			int size = subdata.GetFieldValue("Size",0);
			int reload = subdata.GetFieldValue("Reload",0);
			// The stored integer is cast to BombType, and that enum name is the key passed to
			// Language.Get for the torpedo label.
			BombType btyp = (BombType)subdata.GetFieldValue("Torpedos",0);
			
			FDFontLabel lblsubLives = new FDFontLabel("LuckiestGuy",life.ToString(),18*Main.Instance.FontScale);
			lblsubLives.x = 30f*Main.Instance.SpriteScale;
			lblsubLives.y = -(25*Main.Instance.SpriteScale);
			lblsubLives.alignment = FLabelAlignment.Left;
			stdbtn.Btn.AddChild(lblsubLives);
			
			// Speed is shown divided by 100, so a stored 250 displays as "2.5".
			FDFontLabel lblsubSpeed = new FDFontLabel("LuckiestGuy",(speed/100f).ToString(),18*Main.Instance.FontScale);
			lblsubSpeed.x = 30f*Main.Instance.SpriteScale;
			lblsubSpeed.y = -(50*Main.Instance.SpriteScale);
			lblsubSpeed.alignment = FLabelAlignment.Left;
			stdbtn.Btn.AddChild(lblsubSpeed);
			
			FDFontLabel lblsubTorpedo = new FDFontLabel("LuckiestGuy",Language.Get(btyp.ToString()),18*Main.Instance.FontScale);
			lblsubTorpedo.x = 30f*Main.Instance.SpriteScale;
			lblsubTorpedo.y = -(75*Main.Instance.SpriteScale);
			lblsubTorpedo.alignment = FLabelAlignment.Left;
			stdbtn.Btn.AddChild(lblsubTorpedo);
			
			FDFontLabel lblsubReload = new FDFontLabel("LuckiestGuy",reload.ToString(),18*Main.Instance.FontScale);
			lblsubReload.x = 30f*Main.Instance.SpriteScale;
			lblsubReload.y = -(100*Main.Instance.SpriteScale);
			lblsubReload.alignment = FLabelAlignment.Left;
			stdbtn.Btn.AddChild(lblsubReload);
			
			// Starts visible; HandleAddedToStage hides it once the submarine is unlocked.
			FSprite lockicon = new FSprite("lockicon.png");
			lockicon.SetPosition(100*Main.Instance.SpriteScale,20*Main.Instance.SpriteScale);
			stdbtn.Btn.AddChild(lockicon);
			lockicons.Add(lockicon);
		}
		#endregion
		
		// Unlock all btn
		EntityFactory.CreateButtonGameObject(buttons,new Vector2(btnwidth*0.5f+160*Main.Instance.SpriteScale,-60*Main.Instance.SpriteScale),delegate{
			UnlockAllSubmarines();
		},Language.Get("Unlock All"),"sliceunlockgreen.png","sliceunlockgreen.png","LuckiestGuy",Color.white,Color.white,32,true,300f,110f);
		
		// Highscore
		FDFontLabel highscorelabel = new FDFontLabel("LuckiestGuy",Language.Get("HIGHSCORE")+":",24*Main.Instance.FontScale);
		highscorelabel.alignment = FLabelAlignment.Left;
		highscorelabel.color = new Color(0f,0f,0f,0.75f);
		// The label and value share the empty sixth cell. The label is left-aligned 10 units
		// inside its left edge (btnwidth*0.5) and the value is right-aligned 10 units inside its
		// right edge (btnwidth*1.5), both on the second row's center line.
		highscorelabel.SetPosition(btnwidth*0.5f+10*Main.Instance.SpriteScale,-btnheight*0.5f);
		buttonscontainer.AddChild(highscorelabel);
		
		// Empty until HandleAddedToStage fills it from the profile.
		lblhighscore = new FDFontLabel("LuckiestGuy",string.Empty,24*Main.Instance.FontScale);
		lblhighscore.alignment = FLabelAlignment.Right;
		lblhighscore.color = new Color(0f,0f,0f,0.75f);
		lblhighscore.SetPosition(btnwidth*1.5f-10*Main.Instance.SpriteScale,-btnheight*0.5f);
		buttonscontainer.AddChild(lblhighscore);
		
		// Leaderboard
		EntityFactory.CreateButtonGameObject(buttons,new Vector2(btnwidth*0.5f+60*Main.Instance.SpriteScale,55*Main.Instance.SpriteScale-btnheight),delegate{
			OnBtnLeaderboard();
		},string.Empty,"btnleaderboard.png","btnleaderboard.png","LuckiestGuy",Color.white,Color.white,32,false,250f,100f);
		
		// Options
		EntityFactory.CreateButtonGameObject(buttons,new Vector2(btnwidth*0.5f+220f*Main.Instance.SpriteScale,55f*Main.Instance.SpriteScale - btnheight),delegate{
			OnBtnOptions();
		},Language.Get("Options"),"slicebtndarkgrey.png","slicebtndarkgrey.png","LuckiestGuy",Color.white,Color.white,32,true,175f,110f);
	}
	
	/// <summary>
	/// Starts a store purchase whose product id is iapprefix plus the lowercased type name. Success
	/// unlocks that submarine and also sets "noads", so any single purchase removes interstitial
	/// ads. Failure offers a retry through a message box.
	/// </summary>
	protected void UnlockSubmarine(SubmarineType subtype)
	{
		FlurryAgent.Instance.logEvent("TryUnlock",new Dictionary<string, string>{
			{"submarine",subtype.ToString()}
		});
		GoogleAnalytics.LogEvent("TryUnlock","submarine",subtype.ToString());
		IAP.Instance.Buy(Main.Instance.iapprefix+subtype.ToString().ToLower(),delegate(IAP.eTransactionResult tr) {
			if(tr == IAP.eTransactionResult.Succeeded)
			{
				// Cleared before HandleAddedToStage is called below, so the refresh after a
				// purchase does not show an interstitial.
				Data.interstitialads = false;
				Main.Instance.Profile.Dictionary[subtype.ToString()] = true;
				Main.Instance.Profile.Dictionary["noads"] = true;
				Main.Instance.Profile.Save();
				HandleAddedToStage();
				
				FlurryAgent.Instance.logEvent("UnlockSucceeded",new Dictionary<string, string>{
					{"submarine",subtype.ToString()}
				});
				GoogleAnalytics.LogEvent("UnlockSucceeded","submarine",subtype.ToString());
			}
			else
			{
				FlurryAgent.Instance.logEvent("UnlockFailed",new Dictionary<string, string>{
					{"submarine",subtype.ToString()}
				});
				GoogleAnalytics.LogEvent("UnlockFailed","submarine",subtype.ToString());
				// The message box is opened on the next frame rather than inside the purchase
				// callback.
				EventManager.Instance.InvokeNextFrame(delegate {
					Main.Instance.MessageBox.Show("stdmessagebox");
					Main.Instance.MessageBox.SetText("txt",Language.Get("Purchase Failed, Try again?"));
					Main.Instance.MessageBox.SetActionOnButton("btnok",Language.Get("Ok"),delegate {
						Main.Instance.MessageBox.Close();
						// Retry closes the box and restarts the whole flow on the next frame, so
						// it logs a fresh TryUnlock and asks the store again; Cancel only closes
						// the box.
						EventManager.Instance.InvokeNextFrame(delegate {
							UnlockSubmarine(subtype);
						});
					});
					Main.Instance.MessageBox.SetActionOnButton("btncancel",Language.Get("Cancel"),delegate {
						Main.Instance.MessageBox.Close();
					});
				});
			}
		});
	}
	
	/// <summary>
	/// Same flow as UnlockSubmarine but for the single "unlockallsubs" product, which on success
	/// marks all five types unlocked.
	/// </summary>
	protected void UnlockAllSubmarines()
	{
		FlurryAgent.Instance.logEvent("TryUnlockAll");
		// Uses the same event name as single-submarine attempts, and only the empty fields tell
		// them apart.
		GoogleAnalytics.LogEvent("TryUnlock",string.Empty,string.Empty);
		IAP.Instance.Buy(Main.Instance.iapprefix+"unlockallsubs",delegate(IAP.eTransactionResult tr) {
			if(tr == IAP.eTransactionResult.Succeeded)
			{
				Data.interstitialads = false;
				
				FlurryAgent.Instance.logEvent("UnlockAllSucceeded");
				GoogleAnalytics.LogEvent("UnlockAllSucceeded",string.Empty,string.Empty);
				
				// Covers indices 0 to 4, the same range the menu grid builds.
				for(int i = 0; i < 5; i++)
				{
					Main.Instance.Profile.Dictionary[((SubmarineType)i).ToString()] = true;
				}
				Main.Instance.Profile.Dictionary["noads"] = true;
				Main.Instance.Profile.Save();
				HandleAddedToStage();
			}
			else
			{
				FlurryAgent.Instance.logEvent("UnlockAllFailed");
				GoogleAnalytics.LogEvent("UnlockAllFailed",string.Empty,string.Empty);
				EventManager.Instance.InvokeNextFrame(delegate {
					Main.Instance.MessageBox.Show("stdmessagebox");
					Main.Instance.MessageBox.SetText("txt",Language.Get("Purchase Failed, Try again?"));
					Main.Instance.MessageBox.SetActionOnButton("btnok",Language.Get("Ok"),delegate {
						Main.Instance.MessageBox.Close();
						EventManager.Instance.InvokeNextFrame(delegate {
							UnlockAllSubmarines();
						});
					});
					Main.Instance.MessageBox.SetActionOnButton("btncancel",Language.Get("Cancel"),delegate {
						Main.Instance.MessageBox.Close();
					});
				});
			}
		});
	}
	
	protected void OnBtnLeaderboard()
	{
		FlurryAgent.Instance.logEvent("OnBtnLeaderboard");
		GoogleAnalytics.LogEvent("OnBtnLeaderboard",string.Empty,string.Empty);
		// Only Android opens a leaderboard, using Main.Instance.Androidleaderboardid; on any other
		// platform the press is only logged.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
		if(Application.platform == RuntimePlatform.Android)
		{
			GameCenterManager.Instance.ShowLeaderboard(Main.Instance.Androidleaderboardid);
		}
	}
	
	protected void OnBtnOptions()
	{
		FlurryAgent.Instance.logEvent("OnBtnOptions");
		GoogleAnalytics.LogEvent("OnBtnOptions",string.Empty,string.Empty);
		// A new options page is created under this object on each press and shown at once.
		GameObject page = EntityFactory.CreatePage(gameObject,"OptionsPopup");
		Main.Instance.GoToPage(page,PageTransitionType.Immediate);
	}
	
	// Page Lifecyle
	
	public void HandleAddedToStage()
	{
		// Kiwitiki is forced unlocked each time the page is shown. The flag is not saved here, but
		// the next Profile.Save writes it.
		Main.Instance.Profile.Dictionary[SubmarineType.Kiwitiki.ToString()] = true;
		Futile.instance.camera.backgroundColor = ColorTools.ColorFromHexa(0xFEDC96);
		if(Main.Instance.Profile.Dictionary.ContainsKey("bd"))
		{
			// When the profile has a bd entry it is shown with an "m" suffix, so 1200 becomes
			// "1200m"; without one the value is blank.
			int bd = Main.Instance.Profile.Dictionary.GetFieldValue("bd",0);
			lblhighscore.text = bd+"m";
		}
		else
		{
			lblhighscore.text = string.Empty;
		}
		// Expects lockicons to hold five entries from Awake, indexed the same way as the submarine
		// types.
		for(int i = 0; i < 5; i++)
		{
			SubmarineType subtype = (SubmarineType)i;
			if(Main.Instance.Profile.Dictionary.ContainsKey(subtype.ToString()) && Main.Instance.Profile.Dictionary.GetFieldValue(subtype.ToString(),false))
			{
				lockicons[i].isVisible = false;
			}
			else
			{
				lockicons[i].isVisible = true;
			}
		}
		
		// Showing interstitial ad
		if(Data.interstitialads)
		{
			// Shown only while Data.interstitialads is true; both purchase paths clear it before
			// calling this method.
			Chartboost.showInterstitial(CBLocation.locationFromName("MainMenu"));
		}

		// Entering the menu stops any music through FSoundManager.
		FSoundManager.StopMusic();
	}
	
	public void HandleRemovedFromStage()
	{
		
	}
	
	
	/// <summary>
	/// Runs when the biller reports ready and rebuilds unlock flags from store purchase counts. A
	/// purchase of the unlock-all bundle unlocks indices 1 to 4; otherwise each one follows its own
	/// product's count and is set false if unbought. Index 0 is left as it is. The profile is saved
	/// and the page refreshed.
	/// </summary>
	void OnInitializationCompleted(UnibillState state) {
		bool unlockedall = Unibiller.GetPurchaseCount(Main.Instance.iapprefix+"unlockallsubs") > 0;
		for(int i = 1; i < 5; i++)
		{
			SubmarineType subtype = (SubmarineType)i;
			string iapitem = Main.Instance.iapprefix+subtype.ToString().ToLower();
			if(unlockedall || Unibiller.GetPurchaseCount(iapitem) > 0)
			{
				Main.Instance.Profile.Dictionary[subtype.ToString()] = true;
			}
			else
			{
				Main.Instance.Profile.Dictionary[subtype.ToString()] = false;
			}
		}
		Main.Instance.Profile.Save();
		HandleAddedToStage();
    }
}
