using UnityEngine;

/// <summary>
/// A StdButton that lives on a GameObject: EntityFactory.CreateButtonGameObject sets the fields and
/// calls Create. Like FSpriteComponent, Start attaches the button to the parent object's
/// ISpriteContainer, and the button follows the transform (y + z as height).
/// </summary>
public class StdButtonComponent : MonoBehaviour
{
    public float width;
    public float height;
    public string text;
    public string btnnormal;
    public string btnclicked;
    public string fontName;
    // The label colour.
    public Color color;
    public int fontSize;
    public bool sliced;

    protected StdButton btn;
    protected FContainer disabledfrom;

    public StdButton Btn
    {
        get { return btn; }
    }

    public void Create()
    {
        btn = new StdButton(width, height, text, btnnormal, btnclicked, fontName, color, fontSize, sliced);
        UpdatePosition();
    }

    public void Start()
    {
        FContainer parentcontainer = this.gameObject.transform.parent.gameObject.GetSpriteContainer();

        if (parentcontainer != null)
        {
            parentcontainer.AddChild(btn);
        }

        UpdatePosition();
    }

    public void OnEnable()
    {
        // Back into the container that OnDisable took it from.
        if (disabledfrom != null)
            disabledfrom.AddChild(btn);
    }

    public void OnDisable()
    {
        if (btn != null)
        {
            disabledfrom = btn.container;
            btn.RemoveFromContainer();
        }
    }

    void Update()
    {
        UpdatePosition();
    }

    protected void UpdatePosition()
    {
        btn.SetPosition(this.gameObject.transform.position.x, this.gameObject.transform.position.y + this.gameObject.transform.position.z);
    }

    public void Show()
    {
        btn.isVisible = true;
    }

    public void Hide()
    {
        btn.isVisible = false;
    }

    /// <summary>
    /// Draws attention: the button's scale pulses between 1 and 1.1 until StopBump.
    /// </summary>
    public void Bump()
    {
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 1.1f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong, "onupdate", "updatebump"));
    }

    public void StopBump()
    {
        iTween.Stop(gameObject);
        btn.scale = 1f;
    }

    protected void updatebump(float value)
    {
        btn.scale = value;
    }
}
