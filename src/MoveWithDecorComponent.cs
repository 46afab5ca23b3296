/*
 * Moves its object at its own velocity relative to the scrolling decor: its x speed minus the
 * current scroll speed, so a SpeedDir of zero keeps it fixed to the background.
 */
using UnityEngine;

public class MoveWithDecorComponent : MonoBehaviour
{
    protected GamePage gamepage;

    public Vector3 SpeedDir = new Vector3();

    public MoveWithDecorComponent()
    {
    }

    protected void Awake()
    {
        gamepage = Main.Instance.Gamepage.GetComponent<GamePage>();
    }

    protected void Update()
    {
        gameObject.transform.position += new Vector3((SpeedDir.x-gamepage.CurrentSpeed) * Time.smoothDeltaTime, SpeedDir.y * Time.smoothDeltaTime, 0);
    }
}
