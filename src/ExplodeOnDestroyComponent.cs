using UnityEngine;

public class ExplodeOnDestroyComponent : MonoBehaviour
{
    public int numexplosions = 1;
    public float explosionradius = 200.0f;
    
    /// <summary>
    /// On destruction, every other object under gamepage.Objects within range is destroyed after a
    /// distance-based delay. Objects that carry this component then explode in turn, so explosions
    /// chain outward.
    /// </summary>
    private void OnDestroy()
    {
		GamePage gamepage = Main.Instance.Gamepage.GetComponent<GamePage>();

		// kills every object in explosion radius
	 	foreach(var a in gamepage.Objects.transform.GetComponentsInChildren<Transform>()){
			// ignore parents, submarine and itself
			if(a.gameObject == gamepage.Objects || a.gameObject == this.gameObject || gamepage.Submarine == a.gameObject || a.gameObject.tag == "Coin"){
				continue;
			}

			Vector2 explosionvector = (Vector2)((a.position) - (this.transform.position));
			float particledistance = explosionvector.sqrMagnitude;

			// Squared distance is compared to the squared radius scaled by SpriteScale. With radius
			// 200 and scale 2, the reach is 400 units.
			if (particledistance <= (explosionradius * explosionradius) * Main.Instance.SpriteScale * Main.Instance.SpriteScale) 
			{
				// particles should travel with 500 units per second
				float delay = (0.4f * Mathf.Sqrt(particledistance))/200;
				// optimization: since tons of explosions might happen simultaenously, we need a local copy of the object reference
				GameObject explogo = a.gameObject;

				// The delay is 0.4 s per 200 units, so an object 100 units away waits 0.2 s. Each
				// callback captures its own explogo.
				EventManager.Instance.InvokeInTime(delay, () =>
				{
					// Another explosion may have destroyed it already.
					if (explogo == null)
						return;
					// Unity defers Destroy to the end of the frame, so explogo's position is still
					// readable below.
					Object.Destroy(explogo);
					GameObject cfexplosion = EntityFactory.CreateParticles(GameObjectExtensions.GetSpriteContainer(gamepage.Objects), "CFXM_Explosion" + Futile.resourceSuffix, explogo.transform.position);
	                cfexplosion.AddComponent<FXMoveWithDecorComponent>();
	                LifeTimeComponent lifetime = cfexplosion.AddComponent<LifeTimeComponent>();
	                lifetime.lifetime = 2;
					if (!FSoundManager.isMuted)
	                {
	                    var explosionsoundclip = FSoundManager.GetAudioClip(ExplodeSoundsShufflebag.Instance.Next());
	                    cfexplosion.audio.playOnAwake = true;
	                    cfexplosion.audio.clip = explosionsoundclip;
	                    cfexplosion.audio.enabled = true;
	                    cfexplosion.audio.transform.position = explogo.transform.position;
	                    cfexplosion.audio.volume = FSoundManager.volume * 0.7f;
	                    cfexplosion.audio.Play();
	                }
				});
			}
		}
		
        // Spans from -10% of the screen size to 100% on each axis, e.g. -100 to 1000 on a screen
        // 1000 wide. Only explosions inside this area get particles, camera shake and sound.
        Rect notifyarea = new Rect(-Futile.screen.width * 0.1f, -Futile.screen.height * 0.1f, Futile.screen.width * 1.1f, Futile.screen.height * 1.1f);
        if (notifyarea.Contains(this.gameObject.transform.position))
        {
            // UI may not contain particles. So need another one.
            GameObject cfexplosion = EntityFactory.CreateParticles(GameObjectExtensions.GetSpriteContainer(gamepage.Objects), "CFXM_Explosion" + Futile.resourceSuffix, this.gameObject.transform.position);
            cfexplosion.AddComponent<FXMoveWithDecorComponent>();
            LifeTimeComponent lifetime = cfexplosion.AddComponent<LifeTimeComponent>();
            lifetime.lifetime = 2;

            iTween.PunchPosition(Futile.instance.CameraHolder, iTween.Hash("amount", new Vector3(20f * Main.Instance.SpriteScale, 20f * Main.Instance.SpriteScale, 0f), "time", 0.25f));
            // play explosion soundclip
            if (!FSoundManager.isMuted)
            {
                var explosionsoundclip = FSoundManager.GetAudioClip(ExplodeSoundsShufflebag.Instance.Next());
                cfexplosion.audio.playOnAwake = true;
                cfexplosion.audio.clip = explosionsoundclip;
                cfexplosion.audio.enabled = true;
                cfexplosion.audio.transform.position = this.gameObject.transform.position;
                cfexplosion.audio.volume = FSoundManager.volume * 0.7f;
                cfexplosion.audio.Play();
            }

        }
    }
}
