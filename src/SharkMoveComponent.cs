/*
 * Moves a shark with the decor at its own x speed while it bobs around its start height. At scale
 * 1 the bob is 50 units with a period of about 0.63 seconds.
 */
using UnityEngine;

public class SharkMoveComponent : MonoBehaviour
{
    protected float timer = 0f;
    protected float y;

    protected GamePage gamepage;

    public Vector3 SpeedDir = new Vector3();

    public SharkMoveComponent()
    {
    }

    void Start()
    {
        y = gameObject.transform.position.y;
        gamepage = Main.Instance.Gamepage.GetComponent<GamePage>();
    }

    void Update()
    {
        timer += Time.smoothDeltaTime;

        gameObject.transform.position = new Vector3(gameObject.transform.position.x + (SpeedDir.x-gamepage.CurrentSpeed) * Time.smoothDeltaTime, y + 50f * Mathf.Sin(timer * 10.0f) * Main.Instance.SpriteScale, gameObject.transform.position.z);
    }
}
