/*
 * Acts as the game's root component and static singleton. Start wires up analytics, data loading,
 * game services, ads, the Futile renderer with its resolution levels and atlases, the scale
 * factors, debug console commands, the message box, the loading screen and two cached pages, then
 * loads the profile and shows the main menu. GoToPage swaps pages inside one stage container,
 * either at once or by a one-second slide that GoToPageUpdate drives from EventManager's Update
 * signal. Each frame, Update handles console keys and pumps EventManager's update and, unless
 * paused, its step logic.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using UnityEngine;

public class Main : MonoBehaviour, ISpriteContainer, FMultiTouchableInterface {
    #region variables
    protected Profile profile;
    protected FSprite background;

    /// <summary>
    /// Becomes true when Futile's chosen resource suffix is "-hd".
    /// </summary>
    protected bool ishd = false;
    protected bool paused = false;
    protected StdMessageBox messagebox;
    protected GameObject messageboxgo;
    protected LoadingScreen loadingscreen;

    /// <summary>
    /// Set in Start. HD gives UI 1, sprites 2 and fonts 2; otherwise UI is 0.5, sprites 1 and fonts
    /// 1. FontScale is further multiplied by 0.8 for Russian, both in Start and in LanguageChanged.
    /// </summary>
    protected float uiscale = 1f;
    protected float spritescale = 1f;
    protected float fontscale = 1f;
    /// <summary>
    /// Seconds since epochStart plus 600, stamped when the app goes to the background; for example,
    /// 1000 seconds elapsed stores 1600.
    /// </summary>
    protected int onbackgroundtime = 0;

    // For changing pages
    protected GameObject previousPage;
    protected GameObject currentPage;
    /// <summary>
    /// Holds the incoming page during a SlideX transition until GoToPageUpdate promotes it to
    /// currentPage.
    /// </summary>
    protected GameObject newPage;

    //Caching pages
    protected GameObject mainmenupage;
    protected GameObject gamepage;

    // Input
    protected Rect bottomleftrect;
    /// <summary>
    /// These are 90-unit squares in the bottom-left and top-right corners of the screen, and
    /// touching both at once toggles the debug console. The top-right square is placed from the
    /// screen size read once in Start.
    /// </summary>
    protected Rect toprightrect;
    protected bool bottomleft = false;
    protected bool topright = false;

    /// <summary>
    /// Seconds into the current slide. It is used directly as the lerp factor, so a slide lasts one
    /// second of scaled update time.
    /// </summary>
    protected float timer;

    protected  List<object> words;

    // Console
    protected TimeTrigger refreshtimer = new TimeTrigger();
    protected TimeTrigger checkfbconnect = new TimeTrigger();

    public DateTime epochStart = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);

    protected FContainer pagecontainer;

    public string FlurryAppIdIOS;
    public string FlurryAppIdAndroid;
    public string ChartBoostAppIdIOS;
    public string ChartBoostAppSignatureIOS;
    public string ChartBoostAppIdAndroid;
    public string ChartBoostAppSignatureAndroid;

    public string VungleAppIdIOS;
    public string VungleAppIdAndroid;
    public string Androidleaderboardid;
    public string iapprefix;
    #endregion

    #region instance

    private static Main m_instance = null;
    public static Main Instance {
        get { return m_instance; }
    }

    public bool Paused {
        get {
            return paused;
        }
        set {
            // Pausing zeroes Time.timeScale, and unpausing sets it to exactly 1, which discards
            // any speed change made with the console keys in Update.
            paused = value;
            if (paused) {
                Time.timeScale = 0.0f;
            } else {
                Time.timeScale = 1f;
            }
        }
    }

    public bool Backgrounded {
        get;
        set;
    }

    public GameObject PreviousPage {
        get { return previousPage; }
    }

    public bool IsHD {
        get { return ishd; }
    }

    public float UIScale {
        get { return uiscale; }
    }

    public float SpriteScale {
        get { return spritescale; }
    }
    public float FontScale {
        get { return fontscale; }
    }
    public Profile Profile {
        get { return profile; }
    }

    public StdMessageBox MessageBox {
        get { return messagebox; }
    }

    public LoadingScreen Loadingscreen {
        get { return loadingscreen; }
    }
    public GameObject Mainmenupage {
        get {
            return mainmenupage;
        }
    }
    public GameObject Gamepage {
        get {
            return gamepage;
        }
    }

    // Main Menu Interface for Stage
    public FSprite Sprite {
        get { return null; }
    }

    // Main Menu Interface for Stage
    public FContainer Container {
        get { return pagecontainer; }
    }

    // Main Menu Interface for Stage
    public FContainer Parent {
        get { return null; }
        set { }
    }

    #endregion

    public void SendJsonRequest(string action, string parameters, Webrequest.RequestResponseDelegate d) {

        // When offline, every action except "verify" is refused. The loading screen closes, a
        // message box reports the failure, and d is never called.
        if (Application.internetReachability == NetworkReachability.NotReachable && action != "verify") {
            Loadingscreen.Close();
            Main.Instance.MessageBox.Show("simplemessage");
            Main.Instance.MessageBox.SetText("txt", "Could not connect...");
            Main.Instance.MessageBox.SetActionOnButton("btnok", "Ok", delegate () {
                Main.Instance.MessageBox.Close();

            });
            return;
        }

        // Each request gets its own newly added Webrequest component rather than sharing one.
        Webrequest req = this.gameObject.AddComponent<Webrequest>();
        req.SendJsonRequest(action, parameters, d);
    }

    public void SendImageRequest(string url, Action<Texture2D> response) {
        Webrequest req = this.gameObject.AddComponent<Webrequest>();
        req.RequestImage(url, response);
    }

    void Start() {
        Backgrounded = false;

        #region Init
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            FlurryAgent.Instance.onStartSession(FlurryAppIdIOS);
        } else if (Application.platform == RuntimePlatform.Android) {
            FlurryAgent.Instance.onStartSession(FlurryAppIdAndroid);
        }
        FlurryAgent.Instance.logEvent("init");
        m_instance = this;
        Data.Load();
        // Distribution builds force the console off. That also skips the console commands below
        // and the corner-touch and key toggles.
        if (Data.distribution) {
            Data.console = false;
        }
        if (Data.console) {
            GameObject go = new GameObject("InGameLog");
            go.AddComponent<InGameLog>();
        }
        GameCenterManager.Create();

        profile = new Profile();

        GameCenterManager.Instance.Authenticate(false);

        ChartboostSDK.Chartboost.cacheMoreApps(ChartboostSDK.CBLocation.locationFromName("MoreGames"));
        ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.GameOver);

        // setup futile
        FutileParams fparams = new FutileParams(true, true, false, false);

        // Only the 2048 and 2560 levels carry the "-hd" suffix, which later sets ishd and the
        // doubled sprite and font scales.
        fparams.AddResolutionLevel(960f, 1.0f, 1.0f, string.Empty); // iphone3gs
        fparams.AddResolutionLevel(1024f, 1f, 1f, string.Empty); // Nexus 7
        fparams.AddResolutionLevel(1136f, 1f, 1f, string.Empty);
        fparams.AddResolutionLevel(2048f, 1f, 1f, "-hd"); // HD
        fparams.AddResolutionLevel(800f, 0.8f, 1.0f, string.Empty); // Galaxy Tab
        fparams.AddResolutionLevel(854f, 0.8f, 1.0f, string.Empty); // iphone4
        fparams.AddResolutionLevel(1280f, 1f, 1f, string.Empty); // S4 / Desire
        fparams.AddResolutionLevel(2560f, 1f, 1f, "-hd");

        fparams.origin = new Vector2(0f, 0f);
        fparams.backgroundColor = Color.black;
        fparams.shouldLerpToNearestResolutionLevel = true;
        // Element names keep their file extensions, so sprites are looked up with names such as
        // "menudecal.png".
        Futile.shouldRemoveAtlasElementFileExtensions = false;

        // Init Futile
        Futile.instance.shouldTrackNodesInRXProfiler = false;
        Vungle.init(VungleAppIdAndroid, VungleAppIdIOS);

        PreloadAllFX();

        Futile.instance.Init(fparams);
        FDynamicFont.LoadDynamicFont("arial");
        FDynamicFont.LoadDynamicFont("LuckiestGuy");
        Futile.atlasManager.LoadAtlas("Atlases/main");
        Futile.atlasManager.LoadImage("bgmiddle");
        Futile.atlasManager.LoadImage("bgclose");
        Futile.atlasManager.LoadImage("bgfar");

        foreach (FAtlas atlas in Futile.atlasManager.Atlases) {
            // The two background atlases repeat and filter trilinearly so their textures can tile.
            // Every other atlas uses point filtering and clamping.
            if (atlas.name == "bgfar" || atlas.name == "bgmiddle") {
                atlas.texture.wrapMode = TextureWrapMode.Repeat;
                atlas.texture.filterMode = FilterMode.Trilinear;
            } else {
                atlas.texture.filterMode = FilterMode.Point;
                atlas.texture.wrapMode = TextureWrapMode.Clamp;
            }

            ConsoleLog.Log(atlas.name + " wrapmode: " + atlas.texture.wrapMode + " filtermode: " + atlas.texture.filterMode);
        }


        SpriteManager.Instance.LoadHotSpotFile();

        bottomleftrect = new Rect(0f, 0f, 90f, 90f);
        toprightrect = new Rect(Futile.screen.width - 90f, Futile.screen.height - 90f, 90f, 90f);

        Futile.touchManager.AddMultiTouchTarget(this);

        FAnimatedSpriteManager.Get();

        pagecontainer = new FContainer();
        Futile.stage.AddChild(pagecontainer);

        // This label is built before the scales are set below, so FontScale is still 1 here and
        // the label size is 15 on every device.
        FDFontLabel versionlabel = new FDFontLabel("arial", "1.0", 15f * Instance.FontScale);
        versionlabel.anchorX = 0f;
        versionlabel.anchorY = 0f;
        Futile.stage.AddChild(versionlabel);
        ishd = (Futile.resourceSuffix == "-hd");

        if (ishd) {
            (UnityEngine.GameObject.FindWithTag("MainCamera")).camera.orthographicSize = 768;
            uiscale = 1f;
            spritescale = 2f;
            fontscale = 2f;

        } else {
            fontscale = 1;
            spritescale = 1;
            uiscale = 0.5f;
        }

        if (Language.CurrentLanguage() == LanguageCode.RU) {
            fontscale *= 0.8f;
        }
        ConsoleLog.Log("Font Scale is " + fontscale);

        if (Data.consolelog) {
            ConsoleLog.InitInstance();

            if (Data.console) {
                Console.Instance.AddCommand("Toggle Log", delegate () {
                    ConsoleLog.Instance.Active = !ConsoleLog.Instance.Active;
                });
                Console.Instance.AddCommand("Send Log", delegate () {
                    ConsoleLog.Instance.SendLog();
                });
                Console.Instance.AddCommand("Reload Parameters", delegate () {
                    // Reloads the remote parameters, then shows a newly created GamePage; the
                    // cached gamepage field keeps the old one.
                    StartCoroutine(Data.WebLoad(delegate () {
                        GoToPage(EntityFactory.CreatePage(gameObject, "GamePage"), PageTransitionType.Immediate);
                    }));
                });
                Console.Instance.AddCommand("Unlock all", delegate () {
                    // Marks every SubmarineType as unlocked in the profile, then has the main menu
                    // refresh by resending HandleAddedToStage. Relock all does the same but skips
                    // Ultimate.
                    foreach (SubmarineType type in Enum.GetValues(typeof(SubmarineType))) {
                        Main.Instance.Profile.Dictionary[type.ToString()] = true;
                    }

                    Mainmenupage.SendMessage("HandleAddedToStage");
                });
                Console.Instance.AddCommand("Relock all", delegate () {
                    foreach (SubmarineType type in Enum.GetValues(typeof(SubmarineType))) {
                        if (type == SubmarineType.Ultimate) {
                            continue;
                        }
                        Main.Instance.Profile.Dictionary[type.ToString()] = false;
                    }
                    Mainmenupage.SendMessage("HandleAddedToStage");
                });
            }
        }

        StartCoroutine(Data.WebLoad(delegate () {
            // A profile with the noads flag turns interstitial ads off once the web data has
            // loaded; a missing flag counts as false.
            if (profile.Dictionary.GetFieldValue<bool>("noads", false)) {
                Data.interstitialads = false;
            }
        }));

        Language.Get(string.Empty);

        // The message box and loading screen are made before the pages.
        messageboxgo = this.gameObject.CreateChild("MessageBox");
        messagebox = messageboxgo.AddComponent<StdMessageBox>();
        loadingscreen = new LoadingScreen();

        mainmenupage = EntityFactory.CreatePage(this.gameObject, "MainMenuPage");
        gamepage = EntityFactory.CreatePage(this.gameObject, "GamePage");

        OnProfileChanged();

        // Subscribe to signals
        EventManager.Instance.OnProfileChanged += OnProfileChanged;
        EventManager.Instance.OnProfileLoaded += OnProfileLoaded;

        // Load profile last
        profile.Load();

        // currentPage is still null here, so GoToPage attaches the main menu's container directly,
        // without a transition.
        GoToPage(mainmenupage, PageTransitionType.Immediate);
        #endregion

        FlurryAgent.Instance.logEvent("gamestart");
        // Check Registrations...
        RegisteriOSSystemNotifications();
        RegisterLocalNotifications();
    }

    /// <summary>
    /// Recomputes FontScale by the same rule as Start, then recreates the message box, the loading
    /// screen and both cached pages so they are rebuilt with the new language. The old objects are
    /// destroyed, so callers must read Mainmenupage and Gamepage again afterwards.
    /// </summary>
    public void LanguageChanged() {
        if (ishd) {
            fontscale = 2;
        } else {
            fontscale = 1;
        }
        if (Language.CurrentLanguage() == LanguageCode.RU) {
            fontscale *= 0.8f;
        }
        Destroy(messageboxgo);
        messageboxgo = this.gameObject.CreateChild("MessageBox");
        messagebox = messageboxgo.AddComponent<StdMessageBox>();

        loadingscreen = new LoadingScreen();


        Destroy(mainmenupage);
        Destroy(gamepage);

        mainmenupage = EntityFactory.CreatePage(this.gameObject, "MainMenuPage");
        gamepage = EntityFactory.CreatePage(this.gameObject, "GamePage");
    }

    public void GoToPage(GameObject page, PageTransitionType transition = PageTransitionType.Immediate) {
        // Selecting the current page again is ignored, which also skips the analytics events.
        if (currentPage == page) {
            return;
        }

        FlurryAgent.Instance.logEvent("GoToPage", new Dictionary<string, string>() { { "page", page.ToString() } });
        GoogleAnalytics.LogScreen(page.ToString());

        if (currentPage == null) {
            currentPage = page;
            pagecontainer.AddChild(currentPage.GetSpriteContainer());
        } else {
            switch (transition) {
                case PageTransitionType.Immediate:
                default:
                    // Prepare the new page
                    newPage = page;
                    // Immediate moves the new page to x 0, attaches it and detaches the old page
                    // in the same call, recording the old page as previousPage.
                    newPage.transform.position = new Vector3(0f, newPage.transform.position.y, newPage.transform.position.z);
                    pagecontainer.AddChild(newPage.GetSpriteContainer());

                    // Remove the current page
                    pagecontainer.RemoveChild(currentPage.GetSpriteContainer());

                    // Save previous page
                    previousPage = currentPage;

                    // New Page becomes current page
                    currentPage = newPage;
                    break;
                case PageTransitionType.SlideX:
                    // Prepare the new page
                    newPage = page;
                    // SlideX places the new page one screen width to the right and leaves both
                    // pages attached. currentPage stays the old page until GoToPageUpdate finishes
                    // the slide.
                    newPage.transform.position = new Vector3(Futile.screen.width, newPage.transform.position.y, newPage.transform.position.z);
                    pagecontainer.AddChild(newPage.GetSpriteContainer());

                    timer = 0f;

                    // currentPage only changes when the slide finishes. Removing before adding keeps
                    // one handler if a second SlideX starts before then.
                    EventManager.Instance.Update -= GoToPageUpdate;
                    EventManager.Instance.Update += GoToPageUpdate;
                    break;
            }
        }
    }

    protected void GoToPageUpdate(float _fDelta) {
        timer += _fDelta;

        // Mathf.Lerp clamps timer to the range 0 to 1, so the old page moves from 0 to minus the
        // screen width while the new page stays one width to its right. With a width of 1024 and
        // timer 0.25, the old page is at -256 and the new one at 768.
        currentPage.transform.position = new Vector3(Mathf.Lerp(0f, -Futile.screen.width, timer), currentPage.transform.position.y, currentPage.transform.position.z);
        newPage.transform.position = new Vector3(currentPage.transform.position.x + Futile.screen.width, newPage.transform.position.y, newPage.transform.position.z);

        // At the end the old page is detached and the handler unsubscribes itself, so each slide
        // finishes once.
        if (timer >= 1f) {
            pagecontainer.RemoveChild(currentPage.GetSpriteContainer());
            previousPage = currentPage;
            currentPage = newPage;
            EventManager.Instance.Update -= GoToPageUpdate;
        }
    }

    /// <summary>
    /// The parameter hides the paused field, so backgrounding does not touch Paused or the time
    /// scale. Going to the background saves the profile.
    /// </summary>
    private void OnApplicationPause(bool paused) {
        ConsoleLog.Log("OnApplicationPause: " + paused);
        if (paused) {
            Backgrounded = true;
            EventManager.Instance.EnterBackGround();
            onbackgroundtime = (int)(DateTime.UtcNow - epochStart).TotalSeconds + 600;
            profile.Save();
            RegisterLocalNotifications();
            FlurryAgent.Instance.logEvent("gameexit");

        } else {
            Backgrounded = false;
            EventManager.Instance.EnterForeGround();
            FlurryAgent.Instance.logEvent("gameresume");
        }
    }
    private void RegisteriOSSystemNotifications() {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
            return;

    }
    private void RegisterLocalNotifications() {

    }

    private void PreloadFX(string particles) {
        Resources.Load("Prefabs/FX/" + particles);
    }

    private void PreloadAllFX() {
    }

    private bool checkPackageAppIsPresent(string package) {
        // Asks Android's PackageManager, through Unity's Java bridge, for the installed packages
        // and checks each package name for an exact match. It works only on Android, and both
        // callers use it only there.
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject pm = ca.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject list = pm.Call<AndroidJavaObject>("getInstalledPackages", 0);
        int count = list.Call<int>("size");

        for (int i = 0; i < count; i++) {
            AndroidJavaObject app = list.Call<AndroidJavaObject>("get", i);
            String pack = app.Get<String>("packageName");

            if (pack.CompareTo(package) == 0) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This is a coroutine, so it does nothing unless started with StartCoroutine. On Android it
    /// opens the Facebook app link when that app is installed and the web page otherwise. On other
    /// platforms it tries the app link, waits one second, and opens the web page only if the game
    /// did not go to the background in the meantime.
    /// </summary>
    public IEnumerator OpenFacebookPage() {
        if (Application.platform == RuntimePlatform.Android) {
            if (checkPackageAppIsPresent("com.facebook.katana")) {
                Application.OpenURL("fb://profile/100000000000000");
            } else {
                Application.OpenURL("https://www.facebook.com/examplegamepage");
            }
        } else {
            Application.OpenURL("fb://profile/100000000000000");
            yield return new WaitForSeconds(1);
            if (!Backgrounded) {
                Application.OpenURL("https://www.facebook.com/examplegamepage");
            }
        }
    }

    /// <summary>
    /// Same app-then-web fallback as OpenFacebookPage, but for Twitter.
    /// </summary>
    public IEnumerator OpenTwitterPage() {
        if (Application.platform == RuntimePlatform.Android) {
            if (checkPackageAppIsPresent("com.twitter.android")) {
                Application.OpenURL("twitter:///user?screen_name=ExampleGamePage");
            } else {
                Application.OpenURL("https://twitter.com/ExampleGamePage");
            }
        } else {
            Application.OpenURL("twitter:///user?screen_name=ExampleGamePage");
            yield return new WaitForSeconds(1);
            if (!Backgrounded) {
                Application.OpenURL("https://twitter.com/ExampleGamePage");
            }
        }
    }

    #region Responses
    private void OnProfileLoaded() {

    }
    private void OnProfileChanged() {
    }
    #endregion

    public void HandleMultiTouch(FTouch[] touches) {
        if (!Data.console) {
            return;
        }
        bool prevtopright = topright;
        bool prevbottomleft = bottomleft;
        topright = false;
        bottomleft = false;
        foreach (FTouch touch in touches) {
            if (toprightrect.Contains(touch.position)) {
                topright = true;
            }
            if (bottomleftrect.Contains(touch.position)) {
                bottomleft = true;
            }
        }

        // Toggles only on the touch update in which both corners become held, not while they stay
        // held; if both were already held before, nothing happens.
        if (!prevtopright || !prevbottomleft) {
            if (bottomleft && topright) {
                Console.Instance.Toggle();
            }
        }

    }


    // Application life cycle responder

    void applicationDidEnterBackground() {
    }

    void applicationDidBecomeActive() {
    }

    void applicationDidReceiveMemoryWarning() {

    }

    void applicationWillResignActive() {
    }

    void applicationWillTerminate() {
    }

    void Update() {
        // smoothDeltaTime is scaled by Time.timeScale, so it drops to zero while paused.
        float dt = Time.smoothDeltaTime;

        if (Data.console) {
            if (Input.GetKeyDown(KeyCode.BackQuote) || Input.GetKeyDown(KeyCode.Quote) || Input.GetKeyDown(KeyCode.DoubleQuote) || Input.GetKeyDown(KeyCode.Q)) {
                Console.Instance.Toggle();
            }
            else if (Input.GetKeyDown(KeyCode.KeypadPlus)) {
                // Keypad plus doubles the time scale and keypad minus halves it, clamped to the
                // range 0.1 to 2. From 1, minus gives 0.5, 0.25, 0.125 and then 0.1 rather than
                // 0.0625; plus from 1 stops at 2.
                Time.timeScale *= 2f;
                Time.timeScale = Mathf.Clamp(Time.timeScale, 0.1f, 2);
                ConsoleLog.Log("Time Scale = " + Time.timeScale);
            } else if (Input.GetKeyDown(KeyCode.KeypadMinus)) {
                Time.timeScale *= .5f;
                Time.timeScale = Mathf.Clamp(Time.timeScale, 0.1f, 2);
                ConsoleLog.Log("Time Scale = " + Time.timeScale);
            } else if (Console.Instance.Container.stage != null) {
                Console.Instance.HandleKeyEvent();
            }
        }

        // On Update
        EventManager.Instance.DoUpdate(dt);

        // Update runs even while paused. Step logic is skipped then, and otherwise it takes dt,
        // which the time scale already scales.
        if (!Paused) {
            // On StepLogic
            EventManager.Instance.DoStepLogic(dt);
        }
    }
}
