/*
 * Shows a static Futile sprite in its own FContainer, placed each frame at the GameObject's x and
 * y plus z and sorted by that sum. Awake builds the sprite from spriteID, Start attaches the
 * container under the parent object's ISpriteContainer, and OnEnable and OnDisable re-add and
 * remove sprite and container. Scale and rotate animations tween the GameObject's transform with
 * iTween and copy its values into the sprite through named update callbacks.
 */
using UnityEngine;

public class FSpriteComponent : MonoBehaviour, ISpriteContainer
{
    protected FSprite sprite;
    protected FContainer container = new FContainer();
    protected FContainer parent;

    public string spriteID = "Futile_White";
    public float angle;
    public float anchorX = .5f;
    public float anchorY = .5f;
    public FSprite shadowsprite;
    /// <summary>
    /// Baseline sprite.y saved by StartScaleAnim, from which UpdateHeight offsets and to which
    /// StopScaleAnim returns.
    /// </summary>
    private float height;

    public FSprite Sprite
    {
        get { return sprite; }
    }

    public FContainer Container
    {
        get { return container; }
    }

    public FContainer Parent
    {
        get { return parent; }
        set
        {
            // Detaching from the old parent first keeps the container under one parent; a null
            // value throws at AddChild.
            if (parent != null)
            {
                parent.RemoveChild(container);
            }
            parent = value;
            parent.AddChild(container);
        }
    }

    public bool Mirror { get; set; }

    void Awake()
    {
        sprite = SpriteManager.Instance.CreateSprite<FSprite>(spriteID);
        sprite.rotation = angle;
        sprite.anchorX = anchorX;
        sprite.anchorY = anchorY;
        sprite.Mirror = Mirror;

        this.container.SetPosition(this.gameObject.transform.position.x, this.gameObject.transform.position.y + this.gameObject.transform.position.z);

        container.AddChild(sprite);
        this.container.isVisible = true;
    }

    public void ChangeSprite(string spriteid)
    {
        sprite.element = Futile.atlasManager.GetElementWithName(spriteid);
        sprite.rotation = angle;
        // Rotation is set again and HandleElementChanged called so the sprite refreshes for the
        // new atlas element.
        sprite.HandleElementChanged();
    }

    public void Start()
    {
        ISpriteContainer parentSpritecontainer = this.gameObject.transform.parent.gameObject.GetComponent(typeof(ISpriteContainer)) as ISpriteContainer;

        if (parentSpritecontainer != null)
        {
            parentSpritecontainer.Container.AddChild(this.container);
        }

        this.container.SetPosition(this.gameObject.transform.position.x, this.gameObject.transform.position.y + this.gameObject.transform.position.z);

        this.container.isVisible = true;
    }

    public void OnEnable()
    {
        // Puts back what OnDisable took away.
        this.container.AddChild(this.sprite);
        if (this.parent != null)
            this.parent.AddChild(this.container);
    }

    public void OnDisable()
    {
        this.container.RemoveChild(this.sprite);
        if (this.parent != null)
            this.parent.RemoveChild(this.container);
    }

    public void StartScaleAnim()
    {
        height = sprite.y;
        // The transform's localScale ping-pongs to 1.1 over one second and updatescaleanim copies
        // its x into the sprite and shadowsprite, so shadowsprite must be set first.
        iTween.ScaleTo(gameObject,
            iTween.Hash(
            "scale", new Vector3(1.1f, 1.1f, 1.0f),
            "time", 1f,
            "onupdate", "updatescaleanim",
            "looptype", iTween.LoopType.pingPong,
            "easetype", iTween.EaseType.easeInOutSine
        )
        );

        // At the same time the sprite bobs from its saved height up to 7 units above it and back.
        iTween.ValueTo(gameObject,
            iTween.Hash(
            "from", 0.0f,
            "to", 7.0f,
            "time", 1.0f,
            "easetype", iTween.EaseType.easeInOutSine,
            "looptype", iTween.LoopType.pingPong,
            "onupdate", "UpdateHeight"
        )
        );
    }

    public void StopScaleAnim()
    {
        // iTween.Stop ends every tween on this object, including a rotate animation, before scale
        // and height are reset.
        iTween.Stop(gameObject);
        container.scale = 1.0f;
        sprite.scale = 1.0f;
        if (shadowsprite != null)
            shadowsprite.scale = 1.0f;
        sprite.y = height;
    }

    /// <summary>
    /// The rotation starts after delay seconds; the 0.5 amount is half a turn in iTween's units.
    /// </summary>
    public void StartRotateAnim(float delay)
    {
        // Tweens the transform's rotation, and updaterotateanim copies its y angle into the
        // sprite.
        iTween.RotateBy(gameObject,
            iTween.Hash(
            "amount", new Vector3(0f, 0.5f, 0f),
            "delay", delay,
            "easetype", iTween.EaseType.easeInOutSine,
            "onupdate", "updaterotateanim",
            "looptype", iTween.LoopType.pingPong));
    }

    public void StopRotateAnim()
    {
        // Like StopScaleAnim, this stops every tween on the object, so a running scale animation
        // halts where it is.
        iTween.Stop(gameObject);
        sprite.rotation = 0f;
    }

    protected void updatescaleanim()
    {
        sprite.scale = gameObject.transform.localScale.x;
        shadowsprite.scale = gameObject.transform.localScale.x;
    }

    protected void updaterotateanim()
    {
        sprite.rotation = gameObject.transform.localRotation.eulerAngles.y;
    }

    private void UpdateHeight(float h)
    {
        this.sprite.y = this.height + h;
    }

    private void Update()
    {
        // sortZ is minus (y + z), so an object at y 10, z 5 gets -15 and one further down at y 2,
        // z 5 gets -7.
        this.container.sortZ = -this.gameObject.transform.position.y - this.gameObject.transform.position.z;
        this.container.SetPosition(this.gameObject.transform.position.x, this.gameObject.transform.position.y + this.gameObject.transform.position.z);
    }
}
