/*
 * Moves a jellyfish in hops that go up and alternately right and left by one jump length. A hop
 * starts once its timer passes a threshold, drawn anew each frame between 0.5 and 2 seconds. Every
 * frame the jellyfish also drifts left at the game's current scroll speed.
 */
using UnityEngine;

public class JellyFishMoveComponent : MonoBehaviour
{
	protected float timer = 0;
	protected GamePage gamepage;
	protected bool moveleft =false;

	public float jumplength = 60f;
	
	public JellyFishMoveComponent ()
	{

	}
	
	protected void Awake()
	{
		// A hop spans 60 units at sprite scale 1, or 120 at scale 2.
		jumplength = 60f * Main.Instance.SpriteScale;
		gamepage = Main.Instance.Gamepage.GetComponent<GamePage>();
	}

	protected void Start()
	{
		FAnimatedSpriteComponent animatedSprite = gameObject.GetComponent<FAnimatedSpriteComponent>();
		animatedSprite.PlayAnim(0, true ,null);
	}

	protected void OnDisable()
	{
		iTween.Stop(gameObject);
	}

	protected void Update()
	{
		timer += Time.smoothDeltaTime;

		if(timer >= RXRandom.Range(0.5f,2.0f))
		{
			timer = 0;
			Vector2 nextpos;
			if(moveleft)
			{
				nextpos = new Vector2(-jumplength,jumplength);
			}
			else
			{
				nextpos = new Vector2(jumplength,jumplength);
			}
			moveleft = !moveleft;
			// Stopping the previous tween first keeps two hops from adding up on the same object.
			iTween.Stop(gameObject);
			iTween.MoveAdd(gameObject, nextpos, 0.5f);
		}


		gameObject.transform.position += new Vector3(-gamepage.CurrentSpeed*Time.smoothDeltaTime,0,0);
	}
}
