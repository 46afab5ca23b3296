// Replacement for the Futile 2D framework's Futile, FutileParams, FResolutionLevel and FScreen (written from the game's calls).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene object "Futile": Awake makes the camera, Init the stage, screen and managers. Each frame
/// its Update turns Input.touches into stage touches for the touch manager, then runs the
/// ListenForUpdate callbacks of the nodes on stage. Nothing is drawn.
/// </summary>
public class Futile : MonoBehaviour {
    public delegate void FutileUpdateDelegate();

    public static Futile instance;
    public static FScreen screen;
    public static FStage stage;
    public static FAtlasManager atlasManager;
    public static FTouchManager touchManager;
    public static string resourceSuffix = "";
    public static float displayScale = 1f;
    public static bool shouldRemoveAtlasElementFileExtensions = true;

    // There is no profiler; the game only turns this off.
    public bool shouldTrackNodesInRXProfiler = true;

    internal List<FutileUpdateDelegate> updateCallbacks = new List<FutileUpdateDelegate>();
    private Camera _camera;

    public Camera camera { get { return _camera; } }
    public GameObject CameraHolder { get; private set; }

    void Awake() {
        instance = this;

        CameraHolder = new GameObject("CameraHolder");
        CameraHolder.transform.parent = transform;
        GameObject cameraObject = new GameObject("Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.parent = CameraHolder.transform;
        _camera = cameraObject.AddComponent<Camera>();
    }

    public void Init(FutileParams futileParams) {
        screen = new FScreen(futileParams);
        _camera.backgroundColor = futileParams.backgroundColor;
        _camera.orthographicSize = screen.pixelHeight / 2f / displayScale;
        stage = new FStage();
        atlasManager = new FAtlasManager();
        touchManager = new FTouchManager();
    }

    void Update() {
        if (touchManager == null) {
            return;
        }
        Touch[] touches = Input.touches;
        FTouch[] fTouches = new FTouch[touches.Length];
        for (int i = 0; i < touches.Length; i++) {
            FTouch touch = new FTouch();
            touch.fingerId = touches[i].fingerId;
            touch.phase = touches[i].phase;
            touch.position = new Vector2((touches[i].position.x - screen.originX * screen.pixelWidth) / displayScale,
                                         (touches[i].position.y - screen.originY * screen.pixelHeight) / displayScale);
            fTouches[i] = touch;
        }
        touchManager.HandleTouches(fTouches);

        foreach (FutileUpdateDelegate callback in updateCallbacks.ToArray()) {
            if (updateCallbacks.Contains(callback)) {
                callback();
            }
        }
    }
}

public class FutileParams {
    public Vector2 origin = new Vector2(0.5f, 0.5f);
    public Color backgroundColor = Color.black;
    // The level's own display scale is used as it is; nothing is interpolated.
    public bool shouldLerpToNearestResolutionLevel = true;
    internal List<FResolutionLevel> resLevels = new List<FResolutionLevel>();

    // Orientation has no meaning without a device, so the four flags are not kept.
    public FutileParams(bool supportsLandscapeLeft, bool supportsLandscapeRight, bool supportsPortrait, bool supportsPortraitUpsideDown) {
    }

    public FResolutionLevel AddResolutionLevel(float maxLength, float displayScale, float resourceScale, string resourceSuffix) {
        FResolutionLevel level = new FResolutionLevel();
        level.maxLength = maxLength;
        level.displayScale = displayScale;
        level.resourceScale = resourceScale;
        level.resourceSuffix = resourceSuffix;
        resLevels.Add(level);
        return level;
    }
}

public class FResolutionLevel {
    public float maxLength;
    public float displayScale;
    public float resourceScale;
    public string resourceSuffix;
}

/// <summary>
/// The screen in stage units. The level is the smallest whose maxLength covers the screen's long
/// side in pixels (else the largest); its displayScale divides the pixels and its suffix becomes
/// Futile.resourceSuffix.
/// </summary>
public class FScreen {
    public float width { get; private set; }
    public float height { get; private set; }
    public float halfWidth { get; private set; }
    public float halfHeight { get; private set; }
    internal float pixelWidth, pixelHeight;
    internal float originX, originY;

    internal FScreen(FutileParams futileParams) {
        if (futileParams.resLevels.Count == 0) {
            throw new System.InvalidOperationException("Futile: no resolution level was added");
        }
        pixelWidth = Screen.width;
        pixelHeight = Screen.height;
        float longSide = System.Math.Max(pixelWidth, pixelHeight);
        FResolutionLevel chosen = null, largest = null;
        foreach (FResolutionLevel level in futileParams.resLevels) {
            if (level.maxLength >= longSide && (chosen == null || level.maxLength < chosen.maxLength)) {
                chosen = level;
            }
            if (largest == null || level.maxLength > largest.maxLength) {
                largest = level;
            }
        }
        chosen = chosen ?? largest;

        Futile.displayScale = chosen.displayScale;
        Futile.resourceSuffix = chosen.resourceSuffix;
        originX = futileParams.origin.x;
        originY = futileParams.origin.y;
        width = pixelWidth / chosen.displayScale;
        height = pixelHeight / chosen.displayScale;
        halfWidth = width / 2f;
        halfHeight = height / 2f;
    }
}
