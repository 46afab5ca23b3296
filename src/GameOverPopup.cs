/*
 * Builds and runs a modal game-over panel on the Futile stage: a dimming overlay, a panel with
 * score labels and decals, and leaderboard, retry and main-menu buttons. Awake builds everything,
 * so it must run before Show, which fills in the scores. Show adds the shared container to the
 * stage, plays a scale-and-fade tween, registers the popup as a touch target and may request a
 * Chartboost interstitial. Retry and main menu log analytics, then call Close, which stops tweens,
 * detaches the container, unregisters touches and destroys the GameObject, and only then invoke
 * OnRetry or OnClose.
 */
using UnityEngine;
using System;
using ChartboostSDK;

/// <summary>
/// Implements Futile's touch interfaces so the popup can claim touches while it is shown.
/// </summary>
public class GameOverPopup : MonoBehaviour, FSingleTouchableInterface, FCapturedTouchableInterface
{
        protected GameObject popup;

        protected FContainer popupcontainer;
        protected FSliceSprite background;

        protected FSprite greyoverlay;

        protected StdButton btnMainMenu;
        protected StdButton btnRetry;
        protected StdButton btnShare;
        protected StdButton btnLeaderboard;

        protected FDFontLabel labelscore;
        protected FDFontLabel labelbestscore;

        /// <summary>
        /// Callers set these before a button is pressed; each is checked for null, so leaving one
        /// unset is allowed.
        /// </summary>
        public Action OnClose;
        public Action OnRetry;

        /// <summary>
        /// Root node that holds both the overlay and the panel; Show adds it to the stage, and its
        /// depth supplies touchPriority.
        /// </summary>
        protected FContainer container = new FContainer();

        public GameOverPopup ()
        {
        }

        public void Awake ()
        {
                popup = EntityFactory.CreateSpriteContainerGameObject (this.gameObject, "GameOverPopup", new Vector3 ());
                popupcontainer = popup.GetSpriteContainer ();
                // Centers the popup GameObject, which is the parent the buttons are created under.
                popup.transform.position = new Vector2 (Futile.screen.halfWidth, Futile.screen.halfHeight);

                greyoverlay = new FSprite ("bgblack.png");
                greyoverlay.anchorX = 0;
                greyoverlay.anchorY = 0;
                // The overlay starts 25 px off the bottom-left corner and is 50 px larger than the
                // screen, so it overhangs every edge by 25; for example, a 1024-wide screen gives
                // a sprite running from x = -25 to 1049.
                greyoverlay.x = -25;
                greyoverlay.y = -25;
                greyoverlay.width = Futile.screen.width + 50;
                greyoverlay.height = Futile.screen.height + 50;
                // Half opacity dims the game behind the popup instead of hiding it.
                greyoverlay.alpha = 0.5f;
                container.AddChild (greyoverlay);

                container.AddChild (popupcontainer);

                background = new StdSlice ("slice1.png", 700, 500, 50);
                popupcontainer.AddChild (background);

                FSliceSprite middleOverlay = new StdSlice ("sliceblackoverlay.png", 660, 330, 50);
                middleOverlay.alpha = 0.1f;
                // Offsets are multiplied by SpriteScale so the layout keeps its proportions at any
                // sprite scale.
                middleOverlay.y = 60 * Main.Instance.SpriteScale;
                popupcontainer.AddChild (middleOverlay);

                FSprite decal = new FSprite ("menudecal.png");
                decal.y = -230 * Main.Instance.SpriteScale;
                // Both decals sit at x = 0; this one is anchored on its right edge and the
                // mirrored one on its left, so together they form a symmetric pair meeting at the
                // panel's center.
                decal.anchorX = 1;
                decal.anchorY = 0;
                decal.scale = 0.7f;
                popupcontainer.AddChild (decal);
		FSprite decal2 = new FSprite ("menudecal.png");
                decal2.y = -230 * Main.Instance.SpriteScale;
                decal2.anchorX = 0;
                decal2.anchorY = 0;
                decal2.Mirror = true;
                decal2.scale = 0.7f;
                popupcontainer.AddChild (decal2);

		// Starts as "0"; Show replaces the text with the real score.
		labelscore = new FDFontLabel("LuckiestGuy", "0", 54 * Main.Instance.FontScale);
                labelscore.color = ColorTools.ColorFromHexa (0x403c3f);
		labelscore.SetPosition (0, 190 * Main.Instance.SpriteScale);
                popupcontainer.AddChild (labelscore);

                FDFontLabel bestlabel = new FDFontLabel ("LuckiestGuy", Language.Get ("BEST"), 24*Main.Instance.FontScale);
                bestlabel.color = ColorTools.ColorFromHexa (0x403c3f);
                bestlabel.SetPosition (0 * Main.Instance.SpriteScale, 130 * Main.Instance.SpriteScale);
                popupcontainer.AddChild (bestlabel);

                labelbestscore = new FDFontLabel ("LuckiestGuy", "0", 32 * Main.Instance.FontScale);
                labelbestscore.color = ColorTools.ColorFromHexa (0x403c3f);
                labelbestscore.SetPosition (0 * Main.Instance.SpriteScale, 100 * Main.Instance.SpriteScale);
                popupcontainer.AddChild (labelbestscore);
		
		
		  // The buttons are created under the popup GameObject, and their references are not kept
		  // in the btn fields; the leaderboard button has an empty caption and shows only its
		  // image.
		  EntityFactory.CreateButtonGameObject (popup, new Vector2 (-270 * Main.Instance.SpriteScale, 0 * Main.Instance.SpriteScale), 
                                                OnBtnLeaderboard, 
                                                string.Empty, "btnleaderboard.png",
                                                "btnleaderboard.png", "LuckiestGuy", 
                                                Color.white, Color.white, 32, false,250,100);
		
               
		EntityFactory.CreateButtonGameObject (popup, new Vector2 (150 * Main.Instance.SpriteScale, -180 * Main.Instance.SpriteScale), 
                                                OnBtnRetry, 
                                                Language.Get ("Retry"), "slicebtngreen.png", 
                                                "slicebtngreen.png", "LuckiestGuy", 
                                                Color.white, Color.white, 32, true,250,110);

        	EntityFactory.CreateButtonGameObject (popup, new Vector2 (-150 * Main.Instance.SpriteScale, -180 * Main.Instance.SpriteScale), 
                                                OnBtnMainMenu, 
                                                Language.Get ("Main Menu"), "slicebtnorange.png", 
                                                "slicebtnorange.png", "LuckiestGuy", 
                                                Color.white, Color.white, 32, true,250,110);	




                // Places the panel container at screen center inside the root container.
                popupcontainer.SetPosition (Futile.screen.halfWidth, Futile.screen.halfHeight);


                container.AddChild (popupcontainer);
                // Hooks static Chartboost events; the handlers below only write to the log.
                Chartboost.didDisplayInterstitial += HandledidDisplayInterstitial;
                Chartboost.didFailToLoadInterstitial += HandledidFailToLoadInterstitial;
        }

        void HandledidFailToLoadInterstitial(CBLocation location, CBImpressionError error)
        {
                ConsoleLog.Log ("Chartboost FailToLoadInterstitial Location=" + location + " error:" + error);
        }

        void HandledidDisplayInterstitial(CBLocation location)
        {
                ConsoleLog.Log ("Chartboost didDisplayInterstitial");
        }

        /// <summary>
        /// Close runs before OnRetry, so the callback sees the popup already detached and
        /// unregistered from touch input.
        /// </summary>
        protected void OnBtnRetry ()
        {
                FlurryAgent.Instance.logEvent ("OnBtnRetry");
                GoogleAnalytics.LogEvent ("OnBtnRetry", string.Empty, string.Empty);
		Close ();

                if (OnRetry != null) {
                        OnRetry ();
                }
        }

        /// <summary>
        /// Same order as retry: Close first, then OnClose.
        /// </summary>
        protected void OnBtnMainMenu ()
        {
                FlurryAgent.Instance.logEvent ("OnBtnMainMenu");
                GoogleAnalytics.LogEvent ("OnBtnMainMenu", string.Empty, string.Empty);
		Close ();

		if (OnClose != null) {
			OnClose ();
		}
                
        }

        protected void OnBtnShare ()
        {
                // Each button handler logs its name to both Flurry and Google Analytics before any
                // platform branch.
                FlurryAgent.Instance.logEvent ("OnBtnShare");
                GoogleAnalytics.LogEvent ("OnBtnShare", string.Empty, string.Empty);
                if (Application.platform == RuntimePlatform.IPhonePlayer) {
                       
                }
                if (Application.platform == RuntimePlatform.Android) {
                        
                }
		
                
        }

        protected void OnBtnChallenge ()
        {
                FlurryAgent.Instance.logEvent ("OnBtnChallenge");
                GoogleAnalytics.LogEvent ("OnBtnChallenge", string.Empty, string.Empty);
                if (Application.platform == RuntimePlatform.IPhonePlayer) {
                       
                }
                

        }

        protected void OnBtnLeaderboard ()
        {
                FlurryAgent.Instance.logEvent ("OnBtnLeaderboard");
                GoogleAnalytics.LogEvent ("OnBtnLeaderboard", string.Empty, string.Empty);
                if (Application.platform == RuntimePlatform.IPhonePlayer) {
                        
                }

                // On Android, opens the leaderboard whose id is taken from Main.
                if (Application.platform == RuntimePlatform.Android) {
                        GameCenterManager.Instance.ShowLeaderboard (Main.Instance.Androidleaderboardid);
                }
                
        }

        /// <summary>
        /// Scores are shown with an "m" suffix; a score of 125 displays as "125m".
        /// </summary>
        public void Show (int score, int bestscore, bool newbest)
        {


                labelscore.text = score + "m";
                labelbestscore.text = bestscore + "m";

                // The container is added to the stage here, not in Awake, so nothing is visible
                // until Show is called.
                Futile.stage.AddChild (container);


                StartPopAnim ();
        
                // Once registered, the popup receives single touches, and because
                // HandleSingleTouchBegan returns true, it claims them.
                Futile.touchManager.AddSingleTouchTarget (this);
                ConsoleLog.Log ("Gameover score=" + score + " ads=" + Data.interstitialads);
                // An interstitial is requested only when Data.interstitialads is true; the log
                // line reports whether one is already cached for the GameOver location.
                if (Data.interstitialads) {
                        ConsoleLog.Log ("Chartboost showInterstitial " + Chartboost.hasInterstitial (CBLocation.GameOver));
                        Chartboost.showInterstitial (CBLocation.GameOver);
                }




        }

        public void Close ()
        {
                // Tweens are stopped first so updatebump and updatealpha stop calling into a
                // container that is being removed.
                iTween.Stop (this.gameObject);
                container.RemoveFromContainer ();

                // Unregistering keeps the touch manager from holding a reference to a destroyed
                // popup.
                Futile.touchManager.RemoveSingleTouchTarget (this);

                Destroy (this.gameObject);
        }

        /// <summary>
        /// Does everything Close does, then also empties the root container of its children.
        /// </summary>
        public void Release ()
        {
                Close ();
                container.RemoveAllChildren ();
        }

        protected void StartPopAnim ()
        {
                // Clears any running tweens so a repeated call does not stack animations on the
                // same values.
                iTween.Stop (this.gameObject);
                // The two tweens run in parallel for 0.5 s: scale goes from 0.8 to 1 with an
                // elastic overshoot, and alpha goes from 0 to 1. Because ignoretimescale is set,
                // they still play when the time scale is 0. iTween finds the onupdate callbacks by
                // method name on this GameObject, so renaming updatebump or updatealpha stops the
                // animation.
                iTween.ValueTo (this.gameObject, iTween.Hash (
                                "from", 0.8f,
                                "to", 1f,
                                "onupdate", "updatebump",
                                "time", 0.5f,
                                "easetype", iTween.EaseType.easeOutElastic,
                                "ignoretimescale", true));
                iTween.ValueTo (this.gameObject, iTween.Hash (
                                "from", 0f,
                                "to", 1f,
                                "time", 0.5f,
                                "easetype", iTween.EaseType.easeOutSine,
                                "onupdate", "updatealpha", "ignoretimescale", true));
        }

        protected void updatebump (float value)
        {
                // Receives each interpolated tween value and applies it as the panel's scale.
                popupcontainer.scale = value;
        }

        protected void updatealpha (float value)
        {
                popupcontainer.alpha = value;
        }

        #region FSingleTouchableInterface implementation

        /// <summary>
        /// Returning true claims every touch that begins, so touches do not fall through to
        /// whatever lies under the popup.
        /// </summary>
        public bool HandleSingleTouchBegan (FTouch touch)
        {
                return true;
        }

        /// <summary>
        /// Moved, ended and canceled touches are accepted but need no handling.
        /// </summary>
        public void HandleSingleTouchMoved (FTouch touch)
        {
        }

        public void HandleSingleTouchEnded (FTouch touch)
        {
        }

        public void HandleSingleTouchCanceled (FTouch touch)
        {
        }

        #endregion

        #region FCapturedTouchableInterface implementation

        /// <summary>
        /// Priority follows the container's depth, so a popup drawn higher in the display list is
        /// offered touches first.
        /// </summary>
        public int touchPriority {
                get {
                        return container.depth;
                }
        }

        #endregion
}
