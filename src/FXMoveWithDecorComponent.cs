using UnityEngine;

/// <summary>
/// Recomputes position from the start point and elapsed time instead of adding per frame, so it
/// cannot drift.
/// </summary>
public class FXMoveWithDecorComponent : MonoBehaviour
{
    protected GamePage gamepage;
    protected float time = 0;
    protected Vector3 initialpos = new Vector2();

    public FXMoveWithDecorComponent()
    {
    }

    protected void Awake()
    {
        gamepage = Main.Instance.Gamepage.GetComponent<GamePage>();
    }

    protected void Start()
    {
        initialpos = gameObject.transform.position;
    }

    protected void Update()
    {
        time += Time.smoothDeltaTime;
        // Uses the current speed times total time, so a speed change also rescales the distance
        // already covered.
        gameObject.transform.position = initialpos + new Vector3(-gamepage.CurrentSpeed * time, 0, 0);
    }
}
