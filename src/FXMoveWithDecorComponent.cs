using UnityEngine;

/// <summary>
/// Recomputes position from the start point and the distance covered at each frame's speed, so it
/// keeps pace with the decor when the speed changes.
/// </summary>
public class FXMoveWithDecorComponent : MonoBehaviour
{
    protected GamePage gamepage;
    protected float distance = 0;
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
        distance += gamepage.CurrentSpeed * Time.smoothDeltaTime;
        gameObject.transform.position = initialpos + new Vector3(-distance, 0, 0);
    }
}
