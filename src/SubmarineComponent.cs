/*
 * Runs the player's submarine. A collision with a coin adds a coin, and any other collision shakes
 * the camera and costs one health point. While health stays above zero, a hit plays a sound and
 * starts three seconds of blinking that ignores further hits. At zero health it raises the player
 * death event and adds smoke. Enabling attaches bubbles and subscribes to collisions, and
 * disabling undoes both and removes the smoke.
 */
using UnityEngine;

public class SubmarineComponent : MonoBehaviour
{

    /// <summary>
    /// Blocks damage while true: it is set during blinking and after death, until disabling clears
    /// it through RemoveSmoke.
    /// </summary>
    protected bool hit = false;
    protected float timer = 0f;

    protected GamePage gamepage;

    public int health = 2;


    protected GameObject bubbles;
    protected GameObject smoke;

    protected FContainer bubblesContainer = new FContainer();

    protected FSprite submarinesprite;

    void OnEnable()
    {
        gamepage = Main.Instance.Gamepage.GetComponent<GamePage>();

        FSpriteComponent spriteComp = gameObject.GetComponent<FSpriteComponent>();

        spriteComp.Container.AddChild(bubblesContainer);
        bubbles = EntityFactory.CreateParticles(bubblesContainer, "WaterBubbles" + Futile.resourceSuffix, new Vector2(-40 * Main.Instance.SpriteScale, -20 * Main.Instance.SpriteScale));
        bubbles.transform.rotation = Quaternion.Euler(new Vector3(0,-90,0));

        submarinesprite = spriteComp.Sprite;

        CollisionComponent collisionComp = gameObject.GetComponent<CollisionComponent>();
        collisionComp.OnCollisionEnter += OnCollision;

    }

    void OnDisable()
    {
        CollisionComponent collisionComp = gameObject.GetComponent<CollisionComponent>();
        collisionComp.OnCollisionEnter -= OnCollision;
        EventManager.Instance.StepLogic -= UpdateHit;

        bubblesContainer.RemoveAllChildren();
        Object.Destroy(bubbles);
        bubbles = null;

        RemoveSmoke();
    }

    void OnCollision(GameObject collider)
    {
        if (collider.tag == "Coin")
        {
            gamepage.Coins++;
            return;
        }
        else
        {
            if (!hit)
            {
                // Shakes the camera holder by 10 units on x and y at scale 1 on every damaging
                // hit, including the last one.
                iTween.PunchPosition(Futile.instance.CameraHolder, new Vector3(10 * Main.Instance.SpriteScale, 10 * Main.Instance.SpriteScale, 0), 1.0f);
                health--;
                gamepage.UpdateHealth(health);
                if (health <= 0)
                {
                    hit = true;
                    EventManager.Instance.PlayerDie();
                    AddSmoke();
                }
                else
                {
                    FSoundManager.PlaySound("hit");
                    Hit();
                }
            }
        }
    }


    protected void Hit()
    {
        hit = true;
        timer = 3.0f;
        // Removing before adding keeps a single subscription when a new hit restarts the timer.
        EventManager.Instance.StepLogic -= UpdateHit;
        EventManager.Instance.StepLogic += UpdateHit;
        
    }

    protected void AddSmoke()
    {

        // The smoke shares the bubble container, so RemoveAllChildren in OnDisable clears it too.
        smoke = EntityFactory.CreateParticles(bubblesContainer, "Smoke" + Futile.resourceSuffix, new Vector2(-40 * Main.Instance.SpriteScale, -20 * Main.Instance.SpriteScale));
        smoke.transform.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
    }

    protected void RemoveSmoke()
    {
        hit = false;
        Object.Destroy(smoke);
        smoke = null;
    }

    protected void UpdateHit(float dt)
    {
        timer -= dt;
        if (timer <= 0)
        {
            EventManager.Instance.StepLogic -= UpdateHit;
            hit = false;
            submarinesprite.alpha = 1f;
        }
        else
        {
            // The alpha alternates every 0.1 seconds: timer 2.95 gives 29, which is odd, so full
            // alpha, and 2.85 gives 28, which is even, so alpha 0.1.
            if (((int)(timer * 10.0f) % 2) == 0)
            {
                submarinesprite.alpha = 0.1f;
            }
            else
            {
                submarinesprite.alpha = 1f;
            }
        }
    }
}
