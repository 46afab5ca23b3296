/*
 * Builds the options page once in Awake: decorations, localized labels, two checkbox toggles and a
 * set of action buttons, all in a sprite container centred on the screen. The sound toggle flips
 * FSoundManager.isMuted. The notifications toggle flips the PlayerPrefs key "notifications", where
 * a missing key counts as on. Each toggle shows or hides its tick sprite to match.
 * HandleAddedToStage re-syncs both ticks with the stored state each time the page reaches the
 * stage, and shows the More Games button. The button callbacks navigate to other pages, open a
 * credits popup, or start the no-ads purchase and restore flows through IAP.
 */
using UnityEngine;
using ChartboostSDK;

public class OptionsPopup:PageComponent
{
	protected FSprite greyoverlay;
	protected FSprite checkboxsound;
	protected FSprite checkboxnotif;
	protected FContainer container;

	protected GameObject options;
	protected GameObject btnmoregames;

	public OptionsPopup()
	{
	}

	public void Awake()
	{
		options = EntityFactory.CreateSpriteContainerGameObject(gameObject, "Options", new Vector3());

		container = options.GetSpriteContainer();

		// Children are placed relative to the screen centre, so the halfHeight offsets below reach
		// the top and bottom screen edges.
		options.transform.position = new Vector2(Futile.screen.halfWidth, Futile.screen.halfHeight);

		// Each pair of decal copies meets at x = 0, one with its right edge there and a mirrored
		// one with its left edge there; anchorY 1 hangs the top pair from the top edge, and
		// anchorY 0 stands the bottom pair on the bottom edge.
		FSprite clouddecalright2 = new FSprite("menudecal.png");
		clouddecalright2.y = Futile.screen.halfHeight;
		clouddecalright2.anchorX = 1f;
		clouddecalright2.anchorY = 1f;
		container.AddChild(clouddecalright2);

		FSprite clouddecalleft2 = new FSprite("menudecal.png");
		clouddecalleft2.y = Futile.screen.halfHeight;
		clouddecalleft2.anchorX = 0f;
		clouddecalleft2.anchorY = 1f;
		clouddecalleft2.Mirror = true;
		container.AddChild(clouddecalleft2);

		FSprite clouddecalright = new FSprite("menudecal.png");
		clouddecalright.y = -Futile.screen.halfHeight;
		clouddecalright.anchorX = 1f;
		clouddecalright.anchorY = 0f;
		container.AddChild(clouddecalright);

		FSprite clouddecalleft = new FSprite("menudecal.png");
		clouddecalleft.y = -Futile.screen.halfHeight;
		clouddecalleft.anchorX = 0f;
		clouddecalleft.anchorY = 0f;
		clouddecalleft.Mirror = true;
		container.AddChild(clouddecalleft);

		FDFontLabel popuptitle = new FDFontLabel("LuckiestGuy",Language.Get("Options"),44*Main.Instance.FontScale);
		popuptitle.color = Color.black;
		popuptitle.SetPosition(0f, 250f*Main.Instance.SpriteScale);

		container.AddChild(popuptitle);

		FDFontLabel optionsound = new FDFontLabel("LuckiestGuy",Language.Get("Music + Sound FX"),32*Main.Instance.FontScale);
		optionsound.color = Color.black;
		optionsound.alignment = FLabelAlignment.Left;
		optionsound.SetPosition(-150f*Main.Instance.SpriteScale, 150f*Main.Instance.SpriteScale);

		container.AddChild(optionsound);

		FDFontLabel optionnotif = new FDFontLabel("LuckiestGuy",Language.Get("Notifications"),32*Main.Instance.FontScale);
		optionnotif.color = Color.black;
		optionnotif.alignment = FLabelAlignment.Left;
		optionnotif.SetPosition(-150f*Main.Instance.SpriteScale, 100f*Main.Instance.SpriteScale);

		container.AddChild(optionnotif);

		// The button is only the checkbox frame; the tick sprite sits at the same position and is
		// added after the button, so it draws above it, and its visibility shows the state.
		FButton btncheckboxsound = new FButton("checkboxback.png","checkboxback.png","Click");
		btncheckboxsound.x = -200f*Main.Instance.SpriteScale;
		btncheckboxsound.y = 150f*Main.Instance.SpriteScale;

		checkboxsound = new FSprite("checkbox.png");
		checkboxsound.x = -200f*Main.Instance.SpriteScale;
		checkboxsound.y = 150f*Main.Instance.SpriteScale;

		// Mute is toggled in place, and the tick is hidden while muted.
		btncheckboxsound.SignalRelease += (FButton b) => {

			FSoundManager.isMuted = !FSoundManager.isMuted;

			if(FSoundManager.isMuted)
			{
				checkboxsound.isVisible = false;
			}
			else
			{
				checkboxsound.isVisible = true;
			}

		};

		container.AddChild(btncheckboxsound);
		container.AddChild(checkboxsound);

		FButton btncheckboxnotif = new FButton("checkboxback.png","checkboxback.png","Click");
		btncheckboxnotif.x = -200f*Main.Instance.SpriteScale;
		btncheckboxnotif.y = 100f*Main.Instance.SpriteScale;

		checkboxnotif = new FSprite("checkbox.png");
		checkboxnotif.x = -200f*Main.Instance.SpriteScale;
		checkboxnotif.y = 100f*Main.Instance.SpriteScale;

		btncheckboxnotif.SignalRelease += (FButton b) => {

			// The default of 1 means notifications count as on until the key is first written;
			// Save persists each change immediately.
			if(PlayerPrefs.GetInt("notifications",1)!=0)
			{
				PlayerPrefs.SetInt("notifications",0);
				PlayerPrefs.Save();
				checkboxnotif.isVisible = false;
			}
			else
			{
				PlayerPrefs.SetInt("notifications",1);
				PlayerPrefs.Save();
				checkboxnotif.isVisible = true;
			}

		};

		container.AddChild(btncheckboxnotif);
		container.AddChild(checkboxnotif);

		// The close button sits 40 scaled units in from the top-right corner of the screen.
		EntityFactory.CreateButtonGameObject(options, new Vector2(Futile.screen.halfWidth-40f*Main.Instance.SpriteScale,Futile.screen.halfHeight-40f*Main.Instance.SpriteScale), OnBtnBack, "", "btnclose.png","btnclose.png","LuckiestGuy",Color.white,Color.black,24,false,250f,100f);
		// This button is kept in a field because HandleAddedToStage and OnBtnMoreGames send it
		// messages. The buttons are laid out in columns at plus and minus a third of the
		// half-width.
		btnmoregames = EntityFactory.CreateButtonGameObject(options, new Vector2(Futile.screen.halfWidth/3f,-125f*Main.Instance.SpriteScale), OnBtnMoreGames, Language.Get("More Games"),"slicebtnorange.png","slicebtnorange.png","LuckiestGuy",Color.white,Color.black,24,true,250f,100f);
		EntityFactory.CreateButtonGameObject(options, new Vector2(Futile.screen.halfWidth/3f,0f*Main.Instance.SpriteScale), OnBtnNoAds, Language.Get("No Ads"),"sliceunlockgreen.png","sliceunlockgreen.png","LuckiestGuy",Color.white,ColorTools.ColorFromHexa(0xd83c26),24,true,250f,100f);
		// The languages button has no text; an icon is added to its inner button at the end of
		// Awake.
		GameObject btnlanguages = EntityFactory.CreateButtonGameObject(options, new Vector2(-Futile.screen.halfWidth/3f,-125f*Main.Instance.SpriteScale), OnBtnLanguages, "","slicebtndarkgrey.png","slicebtndarkgrey.png","LuckiestGuy",Color.white,Color.white,24,true,250f,100f);
		GameObject btnrestorepurchases = EntityFactory.CreateButtonGameObject(options, new Vector2(-Futile.screen.halfWidth/3f,0f), OnBtnRestorePurchases, Language.Get("Restore Purchases"),"slicebtndarkgrey.png","slicebtndarkgrey.png","LuckiestGuy",Color.white,Color.white,24,true,250f,100f);
		EntityFactory.CreateButtonGameObject(options, new Vector2(Futile.screen.halfWidth*2f/3f,225f*Main.Instance.SpriteScale), OnBtnCredits, Language.Get("Credits"),"slicebtndarkgrey.png","slicebtndarkgrey.png","LuckiestGuy",Color.white,Color.white,24,true,250f,100f);

		// The br tags become line breaks in FPseudoHtmlText, and the text below is wrapped in a
		// black style tag and limited to 700 scaled units wide.
		string musiccredit = "Music<br/><br/>\"Run Amok\" Kevin MacLeod (incompetech.com)<br/><br/>Licensed under Creative Commons: By Attribution 3.0<br/>http://creativecommons.org/licenses/by/3.0/";

		FPseudoHtmlText creditstext = new FPseudoHtmlText("LuckiestGuy",(int)(20*Main.Instance.FontScale),"<style text-color='#000000'>"+musiccredit+"</style>",new FTextParams(),700f*Main.Instance.SpriteScale,PseudoHtmlTextAlign.Center);

		creditstext.x = 0f;
		creditstext.y = -250f*Main.Instance.SpriteScale;
		container.AddChild(creditstext);

		// The button component is fetched by type name to reach its inner FButton, which receives
		// the icon.
		StdButtonComponent stdbutton = (StdButtonComponent)btnlanguages.GetComponent("StdButtonComponent");
		FSprite icon = new FSprite("languageicon.png");
		stdbutton.Btn.AddChild(icon);
	}

	protected void OnBtnMoreGames()
	{
		// Stops the bump started in HandleAddedToStage before opening Chartboost's More Apps
		// screen.
		btnmoregames.SendMessage("StopBump");
		Chartboost.showMoreApps(CBLocation.locationFromName("MoreGames"));
	}

	protected void OnBtnLanguages()
	{
		// Navigates to a newly created language page, then destroys this options GameObject
		// instead of keeping it.
		GameObject languagepage = EntityFactory.CreatePage(Main.Instance.gameObject,"LanguagePage");
		Main.Instance.GoToPage(languagepage);
		Destroy(gameObject);
	}

	protected void OnBtnCredits()
	{
		GameObject popup = EntityFactory.CreatePopup(Main.Instance.gameObject,"CreditsPage");
		// Show is delivered by SendMessage with a size of 800 by 600, scaled by SpriteScale.
		popup.SendMessage("Show",new Vector2(800f*Main.Instance.SpriteScale,600f*Main.Instance.SpriteScale));
	}

	protected void OnBtnNoAds()
	{
		// The product id is the shared prefix plus "noads". On success, the no-ads state is
		// written to PlayerPrefs, the saved profile and Data, so interstitials stay off across
		// launches.
		IAP.Instance.Buy(Main.Instance.iapprefix+"noads",(IAP.eTransactionResult tr) => {

			if(tr==IAP.eTransactionResult.Succeeded)
			{
				PlayerPrefs.SetInt("interstitialads",0);
				PlayerPrefs.Save();
				Main.Instance.Profile.Dictionary["noads"] = true;
				Main.Instance.Profile.Save();
				Data.interstitialads = false;
			}
			else
			{
				// The failure dialog opens on the next frame; its Ok button closes it and calls
				// OnBtnNoAds again, so each retry starts a full new purchase.
				EventManager.Instance.InvokeNextFrame(()=>
				{
					Main.Instance.MessageBox.Show("stdmessagebox");

					Main.Instance.MessageBox.SetText("txt","Purchase Failed, Try again?");
					Main.Instance.MessageBox.SetActionOnButton("btnok","Ok",()=> {
						Main.Instance.MessageBox.Close();
						OnBtnNoAds();
					});
					Main.Instance.MessageBox.SetActionOnButton("btncancel","Cancel",()=> {
						Main.Instance.MessageBox.Close();
					});
				});
			}
		});
	}

	protected void OnBtnRestorePurchases()
	{
		// The restore result is ignored here.
		IAP.Instance.Restore((IAP.eTransactionResult tr) => { });
	}

	protected void OnBtnBack()
	{
		Main.Instance.GoToPage(Main.Instance.Mainmenupage);
	}

	public void HandleAddedToStage() {

		// The ticks are refreshed from the stored state each time the page appears, so changes
		// made elsewhere show correctly.
		if(FSoundManager.isMuted)
		{
			checkboxsound.isVisible = false;
		}
		else
		{
			checkboxsound.isVisible = true;
		}

		if(PlayerPrefs.GetInt("notifications",1)!=0)
		{
			checkboxnotif.isVisible = true;
		}
		else
		{
			checkboxnotif.isVisible = false;
		}

		// Data.moregames is set true just before the test, so the button is shown; it also bumps
		// when Chartboost reports More Apps content for the MoreGames location.
		Data.moregames = true;
		if(Data.moregames)
		{
			ConsoleLog.Log("btnmoregames Show");
			btnmoregames.SendMessage("Show");

			if(Chartboost.hasMoreApps(CBLocation.locationFromName("MoreGames")))
			{
				btnmoregames.SendMessage("Bump");
			}
		}
		else
		{
			ConsoleLog.Log("btnmoregames Hide");
			btnmoregames.SendMessage("Hide");
		}
	}

	public void HandleRemovedFromStage() {

	}
}
