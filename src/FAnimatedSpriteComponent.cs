/*
 * Wraps a Futile animated sprite in its own FContainer and moves that container to the
 * GameObject's position every frame, folding z into y. Awake creates the sprite from spriteID,
 * Start hangs the container under the parent object's ISpriteContainer, and OnEnable and OnDisable
 * attach and detach it. PlayAnim only records a request, and Update starts it on the sprite when
 * it differs from what was last played.
 */
using UnityEngine;

public class FAnimatedSpriteComponent : MonoBehaviour, ISpriteContainer
{
    protected FAnimatedSpriteInstance sprite;
    protected FContainer container = new FContainer();
    protected FContainer parent;

    public string spriteID;

    public string[] animnames = new string[]{ "" };

    public float angle;

    public float scale = 1f;

    protected AnimState anim_state = new AnimState();

    /// <summary>
    /// The last animation handed to the sprite; both states start at -1 with loop on, so nothing
    /// plays until a request differs.
    /// </summary>
    protected AnimState current_anim_state = new AnimState();

    public FSprite Sprite { get { return sprite; } }

    public FContainer Container { get { return container; } }

    /// <summary>
    /// The setter adds the container to the new parent; a null value throws.
    /// </summary>
    public FContainer Parent { get { return parent; } set { parent = value; parent.AddChild(container); } }

    public bool Mirror {get;set;}

    public void PlayAnim(int anim, bool loop = true, System.Action endanimaction = null)
    {
        anim_state.Set(anim, loop, endanimaction);
    }

    public void Awake()
    {
        sprite = SpriteManager.Instance.CreateSprite<FAnimatedSpriteInstance>(spriteID);
        sprite.rotation = angle;
        sprite.scale = scale;
        sprite.Mirror = Mirror;

        // Only a first name of "loop" or "cycle" starts animation 0 at once; other setups wait for
        // PlayAnim.
        if (animnames.Length > 0)
        {
            if (this.animnames[0] == "loop" || this.animnames[0] == "cycle")
            {
                this.PlayAnim(0);
            }
        }

        container.AddChildAtIndex(sprite, 0);
    }

    public void Start()
    {
        // Expects the object to have a parent transform; if that parent has no ISpriteContainer,
        // the container is left unattached here.
        ISpriteContainer parentSpritecontainer = this.gameObject.transform.parent.gameObject.GetComponent(typeof(ISpriteContainer)) as ISpriteContainer;

        if (parentSpritecontainer != null)
        {
            parentSpritecontainer.Container.AddChild(this.container);
        }

        // Transform z is added to y, so (3, 10, 5) places the container at (3, 15).
        this.container.SetPosition(this.gameObject.transform.position.x, this.gameObject.transform.position.y + this.gameObject.transform.position.z);

        this.container.isVisible = true;
    }

    public void OnEnable()
    {
        // Puts back what OnDisable took away.
        if (this.sprite != null)
            this.container.AddChildAtIndex(this.sprite, 0);
        if(this.parent != null)
            this.parent.AddChild(this.container);
    }

    public void OnDisable()
    {
        if (this.sprite != null)
            this.container.RemoveChild(this.sprite);
        if(this.parent != null)
            this.parent.RemoveChild(this.container);
    }

    void Update()
    {
        this.container.SetPosition(this.gameObject.transform.position.x, this.gameObject.transform.position.y + this.gameObject.transform.position.z);

        // Uses the overloaded !=, which ignores endEvent, so asking again for the same animation
        // and loop with only a new callback does not restart it.
        if (this.current_anim_state != this.anim_state)
        {
            // anim_state.state indexes animnames, so PlayAnim must pass an index inside that
            // array.
            this.sprite.PlayAnim(this.animnames[anim_state.state], anim_state.loop, anim_state.endEvent);
            this.current_anim_state.Set(this.anim_state);
        }
    }

    protected class AnimState
    {
        public int state;
        public bool loop;
        public System.Action endEvent;

        public AnimState()
        {
            this.Set(-1, true, null);

        }

        public AnimState(int _state, bool _loop, System.Action _endEvent)
        {
            this.Set(_state, _loop, _endEvent);
        }

        public void Set(int _state, bool _loop, System.Action _endEvent)
        {
            this.state = _state;
            this.loop = _loop;
            this.endEvent = _endEvent;
        }

        public void Set(AnimState state)
        {
            this.Set(state.state, state.loop, state.endEvent);
        }

        public override bool Equals(object obj)
        {
            if (obj is AnimState)
                return (this == (AnimState)obj);
            else
                return false;
        }

        public override int GetHashCode()
        {
            // bool hashes to 1 for true and 0 for false, so every non-looping state hashes to 0.
            return this.state.GetHashCode() * this.loop.GetHashCode();
        }

        /// <summary>
        /// Equal when state and loop match; endEvent is not compared, and a null operand throws.
        /// </summary>
        public static bool operator ==(AnimState a, AnimState b)
        {
            return a.state == b.state && a.loop == b.loop;
        }

        public static bool operator !=(AnimState a, AnimState b)
        {
            return a.state != b.state || a.loop != b.loop;
        }
    }
}
