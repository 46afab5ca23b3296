/*
 * Runs one session of a side-scrolling submarine game: the player holds the left half of the
 * screen to rise, touches the right half to fire torpedoes, and collects coins while avoiding
 * spawned patterns and enemies. Awake builds the background layers, HUD and pause button once, and
 * HandleAddedToStage then calls StartGame, which reads the chosen submarine's data, creates it,
 * hooks StepLogic and starts self-rescheduling spawn chains whose Invokers are kept in one list.
 * StepLogic runs each tick, advancing distance and the speed ramp and easing the submarine's
 * vertical speed. On death the sink animation ends in a continue popup with time frozen; Continue
 * resumes play, while GameOver stops the step logic, cancels every pending spawn, saves the best
 * distance and offers retry or the main menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The touch interface only delivers input while the page is registered with AddMultiTouchTarget,
/// which StartGame and Continue do and OnPlayerDie and HandleRemovedFromStage undo.
/// </summary>
public class GamePage : PageComponent, FMultiTouchableInterface
{
	protected FSprite bgfar;
	protected FSprite btntorpedo;
	protected FContainer torpedobtncontainer = new FContainer();
    protected FParallaxLayer middlelayer, closelayer;
	/// <summary>
	/// Vertical speeds in unscaled units per second; the CurrentSubmarine setter overwrites both
	/// from submarine data, and StepLogic multiplies them by SpriteScale.
	/// </summary>
	protected float downspeed = 50;
    protected float upspeed = 150;
    /// <summary>
    /// Clamp range for the submarine's y and the vertical band that spawned objects are placed in;
    /// recomputed by the CurrentSubmarine setter.
    /// </summary>
    protected float lowerlimit = 150;
    protected float upperlimit = 600;
    /// <summary>
    /// Seconds left until the next torpedo may fire; FireBomb sets it to reloadtimervalue and
    /// StepLogic counts it down.
    /// </summary>
    protected float reloadtimer = 0;
    /// <summary>
    /// Base horizontal scroll speed, already multiplied by SpriteScale in the setter; distance is
    /// derived from it without the speed ramp.
    /// </summary>
    protected float closelayerspeed = 300;
    protected float middlelayerspeedfactor = 0.4f;
	protected float objectlayerspeedfactor = 0.66f;
	/// <summary>
	/// Vertical velocity that StepLogic eases toward targetspeed; positive values move the
	/// submarine up.
	/// </summary>
	protected float currentspeed = 0;
	protected float targetspeed = 0;
	protected float reloadtimervalue = 8;
	/// <summary>
	/// Passed as the speed argument of iTween.FloatUpdate, so a larger value makes currentspeed
	/// reach targetspeed in fewer steps.
	/// </summary>
	protected float acceleration = 10;
	protected float distance = 0;
    /// <summary>
    /// Ramps from 1 to 3 with distance in StepLogic; GameOver sets it to 0 after unhooking
    /// StepLogic so the value stays.
    /// </summary>
    protected float movingspeedfactor = 1;
    /// <summary>
    /// Number of heart slots drawn; StartGame replaces it with the submarine's Life value.
    /// </summary>
    protected int healthmax = 5;
    protected int coins = 0;
    /// <summary>
    /// Set on firing and cleared only by a touch release, so holding a finger on the fire side
    /// never fires twice.
    /// </summary>
    protected bool fired = false;
    protected bool dead = false;
    protected float torpedospeed = 500;
    protected GameObject submarine;
	protected FSprite submarinesprite;
	protected GameObject objects;
    protected GameObject decoobjects;
    protected SubmarineType currentSubmarine;
    protected BombType currentbombtype = BombType.Classic;
    protected FDFontLabel labeldistance,labelcoins,labelspeedfactor;
    protected FDFontLabel torpedotimercounter;
    protected FSliceSprite reloadbar;
    /// <summary>
    /// Every pending spawn callback, kept so GameOver and HandleRemovedFromStage can cancel the
    /// chains; each chain adds a new Invoker on every step.
    /// </summary>
    protected List<Invoker> invokers = new List<Invoker>();
    protected FContainer healthcontainer= new FContainer();
    protected List<FSprite> health= new List<FSprite>();
    /// <summary>
    /// Hearts from index lasthealth up to newhealth are the ones updatebump pulses, so only hearts
    /// gained since the last completed bump animate.
    /// </summary>
    protected int lasthealth;
    protected int newhealth;
    protected GameObject healthgo;
    protected ShuffleBag<string> coin_patterns = new ShuffleBag<string>();
    protected ShuffleBag<string> concrete_patterns = new ShuffleBag<string>();
    /// <summary>
    /// Mixed bag for SpawnNextPattern: each concrete pattern is added with concreteweight 2 against
    /// 1 for each coin pattern.
    /// </summary>
    protected ShuffleBag<string> patterns = new ShuffleBag<string>();
    protected ShuffleBag<string> enemy_patterns = new ShuffleBag<string>();
    protected ShuffleBag<string> deco_sprites = new ShuffleBag<string>();

    /// <summary>
    /// Fills the draw bags; coin_patterns and concrete_patterns feed SpawnCoins and SpawnConcrete,
    /// patterns and enemy_patterns feed the alternating pattern chain, and deco_sprites feeds every
    /// decor spawn.
    /// </summary>
    public GamePage()
    {
        coin_patterns.Add("Coins/CoinLine", 1);
        coin_patterns.Add("Coins/CoinCross", 1);
        coin_patterns.Add("Coins/CoinHearth", 1);
        concrete_patterns.Add("Concrete/ConcreteBlocksup", 1);
        concrete_patterns.Add("Concrete/ConcreteBlocksUpAndDown", 1);
        concrete_patterns.Add("Concrete/ConcreteBlocksCenter", 1);
        concrete_patterns.Add("Concrete/ConcretePassageDown", 1);
        concrete_patterns.Add("Concrete/ConcretePassageUp", 1);
        patterns.Add("Coins/CoinLine", 1);
        patterns.Add("Coins/CoinCross", 1);
        patterns.Add("Coins/CoinHearth", 1);
        patterns.Add("Coins/CoinDisperse", 1);
        patterns.Add("Coins/CoinDownToUp", 1);
        patterns.Add("Coins/CoinUpAndDown", 1);
        patterns.Add("Coins/CoinUpToDown", 1);
        patterns.Add("Coins/CoinFred", 1);
        patterns.Add("Coins/CoinFrontWars", 1);
        patterns.Add("Coins/CoinGreg", 1);
        patterns.Add("Coins/CoinInvader", 1);
        patterns.Add("Coins/CoinPoulpe", 1);
        patterns.Add("Coins/CoinSkull", 1);
        patterns.Add("Coins/CoinSmiley", 1);
        patterns.Add("Coins/CoinStar", 1);
        patterns.Add("Coins/CoinDash", 1);
        patterns.Add("Coins/CoinWall", 1);
        patterns.Add("Coins/CoinWave", 1);
        patterns.Add("Coins/CoinStraightWave", 1);
        patterns.Add("Coins/CoinArrows", 1);
        patterns.Add("Coins/CoinRound", 1);
        patterns.Add("Coins/CoinDoubleLine", 1);
        uint concreteweight = 2;
        patterns.Add("Concrete/ConcreteBlocksup", concreteweight);
        patterns.Add("Concrete/ConcreteBlocksUpAndDown", concreteweight);
        patterns.Add("Concrete/ConcreteBlocksCenter", concreteweight);
        patterns.Add("Concrete/ConcretePassageDown", concreteweight);
        patterns.Add("Concrete/ConcretePassageUp", concreteweight);
        patterns.Add("Concrete/ConcreteBlockTetris1", concreteweight);
        patterns.Add("Concrete/ConcreteBlockTetris2", concreteweight);
        patterns.Add("Concrete/ConcreteBlockTetris3", concreteweight);
        patterns.Add("Concrete/ConcreteBlockTetris4", concreteweight);
        patterns.Add("Concrete/ConcreteBlockTetris5", concreteweight);
        patterns.Add("Concrete/DifficultPassage", concreteweight);
        patterns.Add("Concrete/EasyPassage", concreteweight);
        patterns.Add("Concrete/TwoStraigthBlockLines", concreteweight);
        patterns.Add("Concrete/FourStraigthBlockLines", concreteweight);
        patterns.Add("Concrete/NorrowingPassage", concreteweight);
        enemy_patterns.Add("Enemies/OneFish", 1);
        enemy_patterns.Add("Enemies/OneShark", 1);
        enemy_patterns.Add("Enemies/TriangleFish", 1);
        enemy_patterns.Add("Enemies/TwoFish", 1);
        enemy_patterns.Add("Enemies/TwoSharks", 1);
        enemy_patterns.Add("Enemies/TwoJellyFish", 1);
        enemy_patterns.Add("Enemies/SomeFish", 1);
        enemy_patterns.Add("Enemies/SomeSharks", 1);
        enemy_patterns.Add("Enemies/SomeJellyFish", 1);
        enemy_patterns.Add("Enemies/SomeMines", 1);
        enemy_patterns.Add("Enemies/LotsOfFish", 1);
        // Yields names deco01 through deco09; the fixed "deco0" prefix only works for single-digit
        // indices.
        for (int i = 1; i <= 9; i++)
            deco_sprites.Add(string.Format("deco0{0}", i.ToString()), 1);
    }

    public SubmarineType CurrentSubmarine
    {
        get {
            return currentSubmarine;
        }
        // Speed from the submarine's data becomes upspeed and half of it downspeed, so Speed 200
        // gives 200 up and 100 down. Scroll speed and band come from PlayerPrefs with defaults,
        // scaled by SpriteScale; the band is symmetric about screen centre, so halfHeight 384,
        // objectslimit 240 and scale 1 give lowerlimit 144 and upperlimit 624.
        set {
            currentSubmarine = value;
            var subdata = Data.SubDatas[currentSubmarine.ToString()] as Dictionary<string , object>;
            float speed = subdata.GetFieldValue("Speed", 0);
            reloadtimervalue = subdata.GetFieldValue("Reload", 0);
            downspeed = speed / 2;
            upspeed = speed;
            closelayerspeed = PlayerPrefs.GetFloat("closelayerspeed", 300) * Main.Instance.SpriteScale;
            middlelayerspeedfactor = PlayerPrefs.GetFloat("middlelayerspeedfactor", 0.4f);
            objectlayerspeedfactor = PlayerPrefs.GetFloat("objectlayerspeedfactor", 0.66f);
            var offset = PlayerPrefs.GetFloat("objectslimit",240) * Main.Instance.SpriteScale;
            upperlimit = Futile.screen.halfHeight + offset;
            lowerlimit = Futile.screen.halfHeight - offset;
        }
    }
    public float CurrentSpeed
    {
        get {
            // Effective horizontal speed including the ramp, for example 300 times 2 gives 600
            // once distance reaches 1000.
            return closelayerspeed * movingspeedfactor;
        }
    }
    public float MovingSpeedFactor
    {
        get {
            return movingspeedfactor;
        }
    }
    public int Coins
    {
        get {
            return coins;
        }
        set {
            coins = value;
            // Every 100 coins is traded for one heart, up to healthmax, and the remainder
            // carries over. For example, 98 plus 5 gives 3 coins and +1 health. Only one wrap is
            // handled per assignment, so a single gain of 200 or more leaves coins at or above 100
            // until the next change.
            if(coins >= 100)
            {
                coins -= 100;
                var sub = submarine.GetComponent<SubmarineComponent>();
                // The outer Max keeps a health already above healthmax from being lowered by the
                // clamp.
                sub.health = Math.Max(sub.health, Math.Min(sub.health + 1, healthmax));
                UpdateHealth(sub.health);
            }
            labelcoins.text = coins.ToString();
        }
    }
    public GameObject Submarine
    {
        get {
            return submarine;
        }
    }
    public GameObject Objects
    {
        get {
            return objects;
        }
    }

    /// <summary>
    /// Rebuilds every heart sprite on each call: the first h are full and the rest empty, for
    /// healthmax in total. Positions are i times width minus half the row width, so width 40 and
    /// healthmax 5 place hearts at -100, -60, -20, 20 and 60 relative to healthcontainer.
    /// </summary>
    public void UpdateHealth(int h)
    {
        newhealth = h;
        foreach(var heart in health) heart.RemoveFromContainer();
        health.Clear();
        for(var i=0;i<healthmax;i++)
        {
            var spr = new FSprite(i<h?"hearth.png":"hearth-empty.png");
            spr.x = i * spr.width - spr.width * healthmax / 2;
            healthcontainer.AddChild(spr);
            health.Add(spr);
        }
        // healthgo is an empty object used only as a tween driver; its punched localScale x is
        // copied to hearts in updatebump. Stopping first lets a new change restart the bump
        // instead of stacking tweens.
        iTween.Stop(healthgo);
        iTween.PunchScale(healthgo,iTween.Hash("x",2.5f, "time", 1f ,"onupdate","updatebump", "onupdatetarget",gameObject, "looptype", iTween.LoopType.pingPong, "oncomplete", "bumpcomplete", "oncompletetarget", gameObject));
    }
    protected void updatebump()
    {
        // When health dropped, lasthealth is greater than or equal to newhealth, so no heart is
        // scaled. Health above healthmax (five lives) has no heart to scale.
        for (var i = lasthealth; i < newhealth && i < health.Count; i++) health[i].scale = healthgo.transform.localScale.x;
    }
    /// <summary>
    /// Records the shown health so the next increase pulses only the newly filled hearts.
    /// </summary>
    protected void bumpcomplete()
    {
        iTween.Stop(healthgo);
        lasthealth = newhealth;
    }

	
	public void Awake()
	{
        // Runs the setter with the field's default value so that the speeds and limits are filled
        // in before they are used below; PlayerPrefs may not be read in a constructor.
        CurrentSubmarine = currentSubmarine;
        healthgo = gameObject.CreateChild("healthgo");
        // Offsets art laid out for a 768-unit-tall design so it is centred vertically; screen
        // height 900 at scale 1 gives 450 minus 384, which is 66.
        float yoffset = Futile.screen.halfHeight - 384f * Main.Instance.SpriteScale;
        ConsoleLog.Log("yoffset=" + yoffset.ToString());
        bgfar = new FSprite("bgfar");
        bgfar.width = Futile.screen.width;
        bgfar.height = Futile.screen.height * 0.66f;
        bgfar.anchorX = 0;
        bgfar.anchorY = 0;
        bgfar.y = yoffset;
        middlelayer = new FParallaxLayer(ScrollDirection.Left, "bgmiddle", 3);
        closelayer = new FParallaxLayer(ScrollDirection.Left, "bgclose", 2);
        // The middle layer scrolls at half its speed factor, so 300 times 0.4 times 0.5 gives 60;
        // the int cast drops fractions.
        middlelayer.Speed = (int)(closelayerspeed * middlelayerspeedfactor * 0.5f);
        closelayer.Speed = (int)closelayerspeed;
        middlelayer.scale = 2;
        middlelayer.anchorX = 0;
        middlelayer.anchorY = 0;
        middlelayer.y = 130 * Main.Instance.SpriteScale + yoffset;
        closelayer.anchorX = 0;
        closelayer.anchorY = 0;
        closelayer.y = yoffset;
        // Children are added in this order, which sets how the layers and HUD stack in the
        // container.
        AddChild(bgfar);
        AddChild(middlelayer);
        AddChild(closelayer);
        // Gameplay entities are parented here so DestroyObjects and HandleRemovedFromStage can
        // clear them in one pass; decor ambient objects get their own container.
        objects = EntityFactory.CreateSpriteContainerGameObject(gameObject, "Objects");
        AddChild(objects.GetSpriteContainer());
        decoobjects = EntityFactory.CreateSpriteContainerGameObject(gameObject, "DecoObjects");
        AddChild(decoobjects.GetSpriteContainer());

        var shadow = new FSprite("shadow.png");
        shadow.x = 150 * Main.Instance.SpriteScale;
        // Uses lowerlimit as computed by the setter at the start of Awake.
        shadow.y = lowerlimit - 20 * Main.Instance.SpriteScale;
        shadow.alpha = 0.25f;
        shadow.scale = 0.5f;
        AddChild(shadow);

        labeldistance = new FDFontLabel("LuckiestGuy", "0", 32*Main.Instance.FontScale);
        labeldistance.alignment = FLabelAlignment.Right;
        labeldistance.x = Futile.screen.width - 40 * Main.Instance.SpriteScale;
        labeldistance.y = Futile.screen.height - 80 * Main.Instance.SpriteScale;
        AddChild(labeldistance);

        labelcoins = new FDFontLabel("LuckiestGuy", "0", 32 * Main.Instance.FontScale);
        labelcoins.color = Color.white;
        labelcoins.alignment = FLabelAlignment.Right;
        labelcoins.x = Futile.screen.width - 80 * Main.Instance.SpriteScale;
        labelcoins.y = Futile.screen.height - 120 * Main.Instance.SpriteScale;
        AddChild(labelcoins);

		labelspeedfactor = new FDFontLabel("LuckiestGuy", "0", 16 * Main.Instance.FontScale);
		labelspeedfactor.color = Color.black;
        labelspeedfactor.alignment = FLabelAlignment.Right;
        labelspeedfactor.x = Futile.screen.width - 20 * Main.Instance.SpriteScale;
		labelspeedfactor.y = 20 * Main.Instance.SpriteScale;
        var coin = new FSprite("flowercoin.png");
        coin.x = Futile.screen.width - 60 * Main.Instance.SpriteScale;
        coin.y = Futile.screen.height - 120 * Main.Instance.SpriteScale;
        AddChild(coin);

        btntorpedo = new FSprite("btntorpedo.png");
        btntorpedo.alpha = 0.75f;
        torpedobtncontainer.AddChild(btntorpedo);

        torpedotimercounter = new FDFontLabel("LuckiestGuy", string.Empty, 64*Main.Instance.FontScale);
        torpedotimercounter.color = Color.white;
        torpedobtncontainer.AddChild(torpedotimercounter);

		FButton btnpause = new FButton("btnpause.png", "btnpause.png", "Click");
		btnpause.x = 60 * Main.Instance.SpriteScale;
		btnpause.y = Futile.screen.height - 60 * Main.Instance.SpriteScale;
		// Pausing is a flag on Main; both dialog buttons clear it before closing so the game is
		// never left paused behind the menu.
		btnpause.SignalRelease += (button) =>
		{
			Main.Instance.Paused = true;
			Main.Instance.MessageBox.Show("stdmessagebox");
            Main.Instance.MessageBox.SetText("txt", "Pause");
			Main.Instance.MessageBox.SetActionOnButton("btnok", Language.Get("Resume"), () =>
					{
				Main.Instance.Paused = false;
				Main.Instance.MessageBox.Close();
			});
			Main.Instance.MessageBox.SetActionOnButton("btncancel", Language.Get("Main Menu"), () =>
					{
				Main.Instance.Paused = false;
				Main.Instance.MessageBox.Close();
                // Entities are destroyed before leaving so none survive into the next session.
                DestroyObjects();
				Main.Instance.GoToPage(Main.Instance.Mainmenupage, PageTransitionType.Immediate);

			});
		};
        AddChild(btnpause);

        // A nine-slice overlay whose horizontal scale StepLogic ties to the remaining reload
        // fraction.
        reloadbar = new FSliceSprite("sliceblackoverlay.png", 100 * Main.Instance.SpriteScale, 30 * Main.Instance.SpriteScale, 50 * Main.Instance.SpriteScale, 50 * Main.Instance.SpriteScale, 50 * Main.Instance.SpriteScale, 50 * Main.Instance.SpriteScale);
        reloadbar.alpha = 0.25f;
        reloadbar.y = 100;
        reloadbar.x = Futile.screen.halfWidth;
        AddChild(reloadbar);
        healthcontainer.x = Futile.screen.halfWidth;
        healthcontainer.y = Futile.screen.height - 40 * Main.Instance.SpriteScale;
        AddChild(healthcontainer);
        // Places the torpedo button at bottom right; the fire area in HandleMultiTouch is the
        // whole right half, not just the button.
        torpedobtncontainer.x = Futile.screen.width - btntorpedo.width * 0.75f;
        torpedobtncontainer.y = btntorpedo.width / 2;
        AddChild(torpedobtncontainer);
    }
	
	
	/// <summary>
	/// Each Spawn method creates its entity off the right edge inside the vertical band, then
	/// schedules itself after a random delay and stores the Invoker so the chain can be cancelled.
	/// </summary>
	public void SpawnFish()
	{
		EntityFactory.CreateEnemy(objects, "Fish",new Vector2(Futile.screen.width + 200 * Main.Instance.SpriteScale, RXRandom.Range(lowerlimit,upperlimit)));
		invokers.Add(EventManager.Instance.InvokeInTime(RXRandom.Range(1f, 5f), () =>
		                                                {
			SpawnFish();
		}));
	}
	public void SpawnShark()
	{
		EntityFactory.CreateEnemy(objects, "Shark",new Vector2(Futile.screen.width + 200 * Main.Instance.SpriteScale, RXRandom.Range(lowerlimit,upperlimit)));
		invokers.Add(EventManager.Instance.InvokeInTime(RXRandom.Range(15f, 25f), () =>
		                                                {
			SpawnShark();
		}));
	}
	public void SpawnMine()
	{
		// Mines appear at the top edge between one and one and a half screen widths across and are
		// then given a downward speed so they sink into the play area.
		var go = EntityFactory.CreateEnemy(objects, "Mine",new Vector2(RXRandom.Range(Futile.screen.width,Futile.screen.width*1.5f), Futile.screen.height));
		invokers.Add(EventManager.Instance.InvokeInTime(RXRandom.Range(3f, 15f), () =>
		                                                {
			SpawnMine();
		}));
		var move = go.GetComponent<MoveWithDecorComponent>();
		move.SpeedDir.y = -200 * Main.Instance.SpriteScale;
	}
	public void SpawnCoins()
	{
		EntityFactory.CreatePattern(objects, coin_patterns.Next(),new Vector2(Futile.screen.width + 200 * Main.Instance.SpriteScale, Futile.screen.halfHeight),lowerlimit,upperlimit);
		invokers.Add(EventManager.Instance.InvokeInTime(RXRandom.Range(3f, 15f), () =>
		                                                {
			SpawnCoins();
		}));
	}
	public void SpawnConcrete()
	{
		EntityFactory.CreatePattern(objects, concrete_patterns.Next(),new Vector2(Futile.screen.width + 200 * Main.Instance.SpriteScale, Futile.screen.halfHeight),lowerlimit,upperlimit);
		invokers.Add(EventManager.Instance.InvokeInTime(RXRandom.Range(10f, 15f), () =>
		                                                {
			SpawnConcrete();
		}));
	}
    /// <summary>
    /// SpawnNextPattern and SpawnNextEnemyPattern call each other, so a mixed pattern is followed 1
    /// to 3 s later by an enemy pattern, which is followed 2 to 4 s later by the next mixed
    /// pattern.
    /// </summary>
    public void SpawnNextPattern()
    {
        var pat = patterns.Next();
        try {
            EntityFactory.CreatePattern(objects, pat, new Vector2(Futile.screen.width + 400 * Main.Instance.SpriteScale, Futile.screen.halfHeight), lowerlimit, upperlimit);
        }catch(Exception)
        {
            ConsoleLog.Log("Error trying to spawn pattern: " + pat);
        }
		invokers.Add(EventManager.Instance.InvokeInTime(RXRandom.Range(1f, 3f), () =>
		                                                {
            SpawnNextEnemyPattern();
		}));        
    }
    public void SpawnNextEnemyPattern()
    {
        var pat = enemy_patterns.Next();
        try {
            // Spawns 400 scaled units past the right edge, farther out than the single-entity
            // spawns.
            EntityFactory.CreatePattern(objects, pat, new Vector2(Futile.screen.width + 400 * Main.Instance.SpriteScale, Futile.screen.halfHeight), lowerlimit, upperlimit);
        } catch (Exception) {
            ConsoleLog.Log("Error trying to spawn pattern: " + pat);
        }
		invokers.Add(EventManager.Instance.InvokeInTime(RXRandom.Range(2f, 4f), () =>
		                                                {
            SpawnNextPattern();
		}));    
    }

    public void SpawnDeco()
    {
        // Decor is placed between the bottom of the screen and 30 scaled units below lowerlimit,
        // under the play band.
        EntityFactory.CreateDecor(decoobjects, deco_sprites.Next(),new Vector2(Futile.screen.width + 200 * Main.Instance.SpriteScale, RXRandom.Range(0,lowerlimit-30 * Main.Instance.SpriteScale)));
        var factor = MovingSpeedFactor > 1 ? MovingSpeedFactor : 1;
        // Delays are divided by the speed ramp so decor density keeps up with faster scrolling;
        // factor 2 gives 0.1 to 0.5 s instead of 0.2 to 1 s.
        invokers.Add(EventManager.Instance.InvokeInTime(RXRandom.Range(0.2f/factor, 1f/factor), () =>
        {
            SpawnDeco();
        }));
    }

	public void HandleAddedToStage()
	{
		Futile.instance.camera.backgroundColor = ColorTools.ColorFromHexa(0x3BE1EEu);
		// Unsubscribed in HandleRemovedFromStage; it stays hooked across retries, since StartGame
		// does not add it again.
		EventManager.Instance.OnPlayerDie += OnPlayerDie;
		StartGame();
	}
	public void StartGame()
	{
		// A retry arrives after EndDeathAnim set timeScale to 0, so time must be restored here.
		Time.timeScale = 1;
		distance = 0;
		// Assigned through the property so the coin label is reset too; this needs labelcoins from
		// Awake.
		Coins = 0;
		reloadtimer = 0;
		dead = false;
		FSoundManager.PlayMusic("MusicLOOP_Run_Amok",FSoundManager.volume,true);
        var subdata = Data.SubDatas[currentSubmarine.ToString()] as Dictionary<string , object>;
        float speed = subdata.GetFieldValue("Speed", 0);
        // healthmax must be set before UpdateHealth and CreateSubmarine, which both use it.
        healthmax = subdata.GetFieldValue("Life", 0);
        var size = subdata.GetFieldValue("Size", 0);
        currentbombtype = (BombType)subdata.GetFieldValue("Torpedos", 0);
        torpedospeed = subdata.GetFieldValue("TorpedoSpeed", 0);
        UpdateHealth(healthmax);
        ConsoleLog.Log("Current Submarine is " + currentSubmarine.ToString() + " with Speed=" + speed.ToString()+" Bombs="+currentbombtype.ToString());
        submarine = EntityFactory.CreateSubmarine(objects, currentSubmarine.ToString(), new Vector2(150 * Main.Instance.SpriteScale, Futile.screen.halfHeight),healthmax,(int)(size*Main.Instance.SpriteScale));
        submarinesprite = submarine.GetComponent<FSpriteComponent>().Sprite;

		// Only safe to add here because GameOver removes StepLogic before a retry calls StartGame
		// again.
		EventManager.Instance.StepLogic += StepLogic;
		// The bound is redrawn on every loop test, so the count ends at the first i not below a
		// fresh draw; because each draw is at least 6, at least six decor items are placed. These
		// go into objects, not decoobjects.
		for(int i = 0; i < RXRandom.Range(6, 12); i++) EntityFactory.CreateDecor(objects, deco_sprites.Next(), new Vector2(RXRandom.Range(0, Futile.screen.width), RXRandom.Range(0, lowerlimit-30 * Main.Instance.SpriteScale)));
		// Starts the alternating pattern chain and the decor chain; the other Spawn methods are
		// not started here.
		SpawnNextPattern();
        SpawnDeco();
		Futile.touchManager.AddMultiTouchTarget(this);
	}

	public void HandleRemovedFromStage()
	{
		// Pending spawns are cancelled first so no callback adds entities to a container being
		// torn down.
		foreach (var invoker in invokers) { invoker.Cancel(); }
		invokers.Clear();

		// GetComponentsInChildren includes the container itself, which is skipped so it survives
		// for the next session.
		foreach (var o in objects.transform.GetComponentsInChildren<Transform>()) {
			if(o.gameObject == objects)
				continue;
			Destroy(o.gameObject);
		}


		EventManager.Instance.OnPlayerDie -= OnPlayerDie;
		EventManager.Instance.StepLogic -= StepLogic;
		Futile.touchManager.RemoveMultiTouchTarget(this);
		Destroy(submarine);
	}
	/// <summary>
	/// Touch input is removed so no steering or firing happens during the death animation.
	/// </summary>
	private void OnPlayerDie()
	{
		dead = true;
		Futile.touchManager.RemoveMultiTouchTarget(this);
        FSoundManager.PlaySound("critical_hit");
		StartDeathAnim();
	}
	void StartDeathAnim()
	{
		// Drops the submarine to lowerlimit with a bounce over 3 s and calls EndDeathAnim by name
		// on this object when done; the camera shakes line up with the 1, 2 and 3 s marks.
		iTween.MoveTo(submarine, iTween.Hash("position", new Vector3(submarine.transform.position.x, lowerlimit,0), "time", 3f, "easetype", iTween.EaseType.easeOutBounce, "oncomplete", "EndDeathAnim", "oncompletetarget", gameObject));
		iTween.PunchPosition(Futile.instance.CameraHolder, iTween.Hash("amount", new Vector3(10*Main.Instance.SpriteScale, 10*Main.Instance.SpriteScale,0), "time", 0.25f, "delay", 1f));
		iTween.PunchPosition(Futile.instance.CameraHolder, iTween.Hash("amount", new Vector3(10*Main.Instance.SpriteScale, 10*Main.Instance.SpriteScale,0), "time", 0.25f, "delay", 2f));
		iTween.PunchPosition(Futile.instance.CameraHolder, iTween.Hash("amount", new Vector3(10*Main.Instance.SpriteScale, 10*Main.Instance.SpriteScale,0), "time", 0.25f, "delay", 3f));
		submarinesprite.rotation = 20;


	}
	void EndDeathAnim()
	{
		iTween.Stop(submarine);
		var d = (int)distance;
		// Freezes scaled time while the continue popup is shown; Continue ramps it back and
		// GameOver leaves it for StartGame to restore.
		Time.timeScale = 0;
		var go = gameObject.CreateChild("ContinuePopup");
		var pop = go.AddComponent<ContinuePopup>();
		pop.OnAbandon = GameOver;
		pop.OnContinue = Continue;
        // The best shown here includes the current run but is not saved; only GameOver writes
        // "bd".
        var prev = Main.Instance.Profile.Dictionary.GetFieldValue("bd", 0);
        if (d > prev)
            prev = d;
        pop.Show(d, prev);
    }
    /// <summary>
    /// Empties both entity containers, keeping the container objects themselves.
    /// </summary>
    void DestroyObjects()
    {
        foreach (var o in objects.transform.GetComponentsInChildren<Transform>())
        {
            if (o.gameObject == objects)
                continue;
            Destroy(o.gameObject);
        }
        foreach (var o in decoobjects.transform.GetComponentsInChildren<Transform>())
        {
            if (o.gameObject == decoobjects)
                continue;
            Destroy(o.gameObject);
        }
    }
	void GameOver()
	{
        ConsoleLog.Log("GameOver");
        // Unhooked before zeroing the ramp and layer speeds, since StepLogic would otherwise set
        // them again on the next tick.
        EventManager.Instance.StepLogic -= StepLogic;
        movingspeedfactor = 0;
		middlelayer.Speed = 0;
		closelayer.Speed = 0;
		
		foreach (var invoker in invokers) { invoker.Cancel(); }
		invokers.Clear();

		// game over pop up
		GameObject go = gameObject.CreateChild("GameOverPopup");
		GameOverPopup gameover = go.AddComponent<GameOverPopup>();
		int v = (int)distance;
        int prev = Main.Instance.Profile.Dictionary.GetFieldValue("bd", 0);
		bool newbest = false;
		// The stored best "bd" is only replaced and saved when this run's whole-metre distance
		// beats it; the score is submitted either way.
		if(v > prev)
		{
			Main.Instance.Profile.Dictionary["bd"] = v;
			Main.Instance.Profile.Save();
			newbest = true;
		}
		GameCenterManager.Instance.SubmitScore(v,Main.Instance.Androidleaderboardid);
		gameover.OnClose = () =>
		{

            DestroyObjects();
			Main.Instance.GoToPage(Main.Instance.Mainmenupage, PageTransitionType.Immediate);

		};
		gameover.OnRetry= () => {

            // StartGame re-adds StepLogic, starts new spawn chains and creates a new submarine.
            DestroyObjects();
            StartGame();

		};
		gameover.Show(v,Math.Max(v,prev), newbest);

	}

	private void Continue()
	{
		dead = false;
        ConsoleLog.Log("Continue");
        var sub = submarine.GetComponent<SubmarineComponent>();
        // The heart row is redrawn from the health left on the submarine component.
        UpdateHealth(sub.health);
        submarine.transform.position = new Vector2(150 * Main.Instance.SpriteScale, Futile.screen.halfHeight);
        submarinesprite.rotation = 0;
        // These messages are sent by name to whatever components on the submarine handle them.
        submarine.SendMessage("RemoveSmoke");
        submarine.SendMessage("Hit");
        // Ramps timeScale from 0 to 1 over 1 s with a slow start; ignoretimescale is needed
        // because the tween would not advance while timeScale is 0.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 1f,"onupdate","updatetimescale", "easetype", iTween.EaseType.easeInCubic,"ignoretimescale",true));

        Futile.touchManager.AddMultiTouchTarget(this);


    }
    void updatetimescale(float value)
    {
        Time.timeScale = value;
    }
    /// <summary>
    /// With a scaled closelayerspeed, dividing by SpriteScale makes distance scale-independent: 300
    /// units per second gives 30 m per second, so the ramp from 1 to 3 completes at 2000 m, about
    /// 67 s in.
    /// </summary>
    void StepLogic(float dt)
	{
		if(reloadtimer > 0) reloadtimer -= dt;
        distance += closelayerspeed * dt * 0.1f / Main.Instance.SpriteScale;
        
        // Eases currentspeed a step toward targetspeed each tick, so rising and sinking accelerate
        // smoothly rather than switching instantly.
        currentspeed = iTween.FloatUpdate(currentspeed, targetspeed, acceleration);
		labeldistance.text = ((int)distance).ToString()+"m";
        // Moves by speed times the smoothed frame time and clamps into the band, so the submarine
        // can never leave the lowerlimit to upperlimit range.
        submarine.transform.position = new Vector2(submarine.transform.position.x, Mathf.Clamp(submarine.transform.position.y + Time.smoothDeltaTime * currentspeed * Main.Instance.SpriteScale, lowerlimit, upperlimit));


        if (currentspeed >= 0)
        {
            // Tilts only while rising, for example -5 degrees at speed 150; while sinking the last
            // rotation is kept.
            submarinesprite.rotation = -currentspeed / 30;
        }
        if (dead) submarinesprite.rotation = 20;

        // Reset every tick, so the submarine rises only while HandleMultiTouch keeps setting
        // upspeed between ticks.
        targetspeed = -downspeed;

        movingspeedfactor = Mathf.Lerp(1f, 3f, Mathf.Clamp(distance, 0, 2000) / 2000);
		middlelayer.Speed = (int)(closelayerspeed * movingspeedfactor * middlelayerspeedfactor * 0.5f);
		closelayer.Speed = (int)(closelayerspeed * movingspeedfactor);
        // Lerp clamps its parameter, so the bar shrinks from full to empty, for example half width
        // at 4 of 8 s remaining.
        reloadbar.scaleX = Mathf.Lerp(0, 1, reloadtimer / reloadtimervalue);
        if (reloadtimer <= 0) {
            btntorpedo.alpha = 0.75f;
            torpedotimercounter.text = string.Empty;
        }
        else {
            btntorpedo.alpha = 0.25f;
            // Rounds the remaining time up to whole seconds for display, so 3.2 s shows 4.
            torpedotimercounter.text = ((int)reloadtimer+1).ToString();
        }

    }
	private void FireBomb()
	{
		// Firing needs a living submarine, a release since the last shot and a finished reload.
		if(!dead && !fired && reloadtimer <= 0)
		{
			fired = true;
			reloadtimer = reloadtimervalue;

            ConsoleLog.Log("CreateBomb " + currentbombtype.ToString());

            // All types launch from the submarine's position at the per-submarine TorpedoSpeed; a
            // type matching no branch creates no bomb but still starts the reload and plays the
            // sound.
            if (currentbombtype == BombType.Classic)
                EntityFactory.CreateBomb(objects, "Bomb", submarine.transform.position, new Vector2(torpedospeed * Main.Instance.SpriteScale, 0));
            else if (currentbombtype == BombType.Fast)
                EntityFactory.CreateBomb(objects, "Bomb", submarine.transform.position, new Vector2(torpedospeed * Main.Instance.SpriteScale, 0));
            else if (currentbombtype == BombType.Seeking)
                EntityFactory.CreateBomb(objects, "BombSeek", submarine.transform.position, new Vector2(torpedospeed * Main.Instance.SpriteScale, 0));
            else if (currentbombtype == BombType.Triple)
            {
                // Triple fires a fan: with torpedospeed 500 the outer torpedoes get vertical
                // speeds of plus and minus 250 scaled units.
                EntityFactory.CreateBomb(objects, "BombTriple", submarine.transform.position, new Vector2(torpedospeed * Main.Instance.SpriteScale, torpedospeed * 0.5f * Main.Instance.SpriteScale));
                EntityFactory.CreateBomb(objects, "BombTriple", submarine.transform.position, new Vector2(torpedospeed * Main.Instance.SpriteScale, 0));
                EntityFactory.CreateBomb(objects, "BombTriple", submarine.transform.position, new Vector2(torpedospeed * Main.Instance.SpriteScale, -torpedospeed * 0.5f * Main.Instance.SpriteScale));
            }
            else if(currentbombtype == BombType.Big)
                EntityFactory.CreateBomb(objects, "BombBig", submarine.transform.position, new Vector2(torpedospeed * Main.Instance.SpriteScale, 0));
            FSoundManager.PlaySound("torpedo_launch");
        }
	}
	
	public void HandleMultiTouch (FTouch[] touches)
	{
		
		// Touches are handled independently, so one finger can steer on the left while another
		// fires on the right.
		foreach(var touch in touches) 
		{
			if(touch.position.x < Futile.screen.halfWidth)
				targetspeed = upspeed;
			else
			{
				 
                // The release only clears fired, so one press fires one torpedo.
                if(touch.phase == TouchPhase.Ended)
					fired = false;
				else
					FireBomb();
			}
		}
		
	}
	/// <summary>
	/// Same steps as the game-over popup's close handler.
	/// </summary>
	private void BackToMainMenu()
	{
		DestroyObjects();
		Main.Instance.GoToPage(Main.Instance.Mainmenupage, PageTransitionType.Immediate);
	}
	/// <summary>
	/// Same steps as the game-over popup's retry handler.
	/// </summary>
	private void Restart()
	{
		DestroyObjects();
		StartGame();
	}
}
