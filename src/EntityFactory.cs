/*
 * Static helpers that build game objects. Pages and popups get a component chosen by a type name
 * string. Sprites and buttons are set up on child GameObjects, and effects and particles are
 * attached to Futile containers. Gameplay entities are instantiated from prefabs in Resources
 * subfolders and placed under a parent. Every helper returns the created GameObject except
 * CreatePattern, which spreads a prefab's children under the parent and returns null.
 */
using UnityEngine;
using System;

class EntityFactory
{
	/// <summary>
	/// This static initializer reads Main.Instance the first time EntityFactory is used, so Main
	/// must exist by then. The offset is added only to particle positions.
	/// </summary>
	public static Vector2 offset = new Vector2(32 * Main.Instance.SpriteScale,32*Main.Instance.SpriteScale);
	
	public static GameObject CreatePage(GameObject parent, string pagetype)
	{
		GameObject go = parent.CreateChild(pagetype);
		// The string must name a component class; the child GameObject gets the same name.
		go.AddComponent(pagetype);
		return go;
	}
	public static GameObject CreatePopup(GameObject parent, string popuptype)
	{
		GameObject go = parent.CreateChild(popuptype);
		go.AddComponent(popuptype);
		return go;
	}
	
	public static GameObject CreateFX(FContainer parent, Vector2 pos, float angle, string spriteid, string anim, bool destroyonendanim = false)
	{
		GameObject go = new GameObject();
		FAnimatedSpriteComponent fx = go.AddComponent<FAnimatedSpriteComponent>();
		go.name = spriteid;
		go.transform.position = pos;
		fx.Parent = parent;
		fx.spriteID = spriteid;
		fx.angle = angle;
		// The single entry makes the given animation index 0, which PlayAnim plays. When
		// destroyonendanim is true it plays once and the GameObject is destroyed at the end;
		// otherwise it loops.
		fx.animnames = new string[]{anim};
		if(destroyonendanim)
		{ 	
			fx.PlayAnim(0,false,()=>{
				UnityEngine.Object.Destroy(go);
			});
		}
		else
		{
			fx.PlayAnim(0,true);
		}
		return go;
	}
	public static GameObject CreateInvisibleObject(FContainer parent, Vector2 pos)
	{
		GameObject go = new GameObject("InvisibleObject");
		InvisibleSpriteComponent invis = go.AddComponent<InvisibleSpriteComponent>();
		go.transform.position = pos;
		invis.Parent = parent;
		return go;
	}

	public static GameObject CreateParticles(FContainer parent, string particles, Vector2 pos)
	{
		GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/FX/" + particles)) as GameObject;
		OnDestroyComponent destroy = go.AddComponent<OnDestroyComponent>();
		FUnityParticleSystemNode particle = new FUnityParticleSystemNode(go,false);
		// For example, pos (100,50) with SpriteScale 1 becomes (132,82). z is -100 for the Unity
		// object, and the node gets the same x and y.
		go.transform.position = new Vector3(pos.x + offset.x, pos.y + offset.y,- 100);
		particle.SetPosition(pos.x + offset.x, pos.y + offset.y);
		parent.AddChild(particle);
		// Destroying the GameObject removes the node from the container, so no node outlives its
		// particle system.
		destroy.OnDestroyEvent+=()=>{parent.RemoveChild(particle);};
		go.particleSystem.Play(true);

		
		return go;
	}

	public static GameObject CreateSpriteContainerGameObject(GameObject parent, string childname, Vector3 pos = default(Vector3))
	{
		GameObject go = null;
		// With a null parent the object is created at the scene root. pos defaults to the origin.
		if(parent == null)
		{
			go = new GameObject(childname);
		}
		else
		{
			go = parent.CreateChild(childname);
		}
		go.AddComponent<FSpriteContainerComponent>();
		go.transform.position = pos;
		
		return go;
	}


	public static GameObject CreateSpriteGameObject(GameObject parent, string spriteid, Vector2 pos)
	{
		GameObject go = parent.CreateChild(spriteid);
		go.transform.position = pos;
		FSpriteComponent sprite = go.AddComponent<FSpriteComponent>();
		sprite.spriteID = spriteid;
		sprite.ChangeSprite(spriteid);
		return go;
	}	
	
	public static GameObject CreateButtonGameObject(GameObject parent, Vector2 pos, System.Action ontouch, string txt = "", string btnnormal = "btnNormal.png", string btnclicked = "btnNormal.png", string fontName = "LuckiestGuy", Color color = default(Color), Color fontcolor = default(Color),int fontSize = 32, bool sliced = false,float width = 250, float height = 100)
	{
	    // The name is "btn" plus the text. The text colour comes from fontcolor, and ontouch runs
	    // when the button is released, so it must not be null.
	    GameObject go = parent.CreateChild("btn"+txt);
	    go.transform.position = pos;
	    
	    StdButtonComponent btn = go.AddComponent<StdButtonComponent>();
		btn.width = width;
	    btn.height = height;
	    btn.text = txt;
	    btn.btnnormal = btnnormal;
	    btn.btnclicked = btnclicked;
	    btn.fontName = fontName;
	    btn.color = fontcolor;
	    btn.fontSize = fontSize;
		btn.sliced = sliced;
		btn.Create();
		
	    btn.Btn.SignalRelease += (button)=> {ontouch(); };
	    return go;
	}
	public static GameObject CreateBomb(GameObject parent, string bombtype, Vector2 pos, Vector2 speeddir)
	{
		GameObject go =  GameObject.Instantiate(Resources.Load("Prefabs/Bombs/" + bombtype)) as GameObject;
		MoveComponent movecomp = go.GetComponent<MoveComponent>();
        // A bomb prefab may use either movement component, or both; each one present gets the same
        // speed and direction.
        if(movecomp != null)
		{
			movecomp.SetSpeedDir(speeddir);
        }
		SeekMoveComponent seekmovecomp = go.GetComponent<SeekMoveComponent>();
        if(seekmovecomp != null)
		{           
			seekmovecomp.SpeedDir = speeddir;
        }
		
		// The position is set after parenting, so it is a world position.
		go.transform.parent = parent.transform;
        go.transform.position = pos;
        

        return go;
	}
	public static GameObject CreateSubmarine(GameObject parent, string submarine, Vector2 pos, int health, int size = 50)
	{
		GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/" + submarine)) as GameObject;
        go.transform.parent = parent.transform;
        go.transform.position = pos;
        SubmarineComponent comp = go.GetComponent<SubmarineComponent>();
        BoxCollider2D col = go.GetComponent<BoxCollider2D>();
        // The prefab must carry a SubmarineComponent and a BoxCollider2D. The collider becomes a
        // size-by-size square.
        col.size = new Vector2(size,size);
        comp.health = health;
        return go;
		
	}
	public static GameObject CreateEnemy(GameObject parent, string enemy, Vector2 pos)
	{
		GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/Enemies/" + enemy)) as GameObject;
        go.transform.parent = parent.transform;
        go.transform.position = pos;
        return go;
		
	}
	
	public static GameObject CreateCoins(GameObject parent, string pattern, Vector2 pos)
	{
		GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/Coins/" + pattern)) as GameObject;
	    go.transform.parent = parent.transform;
	    go.transform.position = pos;
		return go;
		
	}
	
	public static GameObject CreateDecor(GameObject parent, string decor, Vector2 pos)
	{
		// Decor is instantiated directly at pos, so only parenting follows.
		GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/Decor/" + decor), pos, Quaternion.identity) as GameObject;
		go.transform.parent = parent.transform;

        return go;
	}
	public static GameObject CreatePattern(GameObject parent, string pattern, Vector2 pos, float lowerlimit, float upperlimit)
	{
		GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/" + pattern)) as GameObject;
		Pattern p = go.GetComponent<Pattern>();
		

		ConsoleLog.Log(go.name + " bounds = " + p.bounds.ToString() + " yMin=" + p.bounds.yMin.ToString() + " yMax=" + p.bounds.yMax.ToString());
		
		// y is chosen so that the pattern's bounds stay between the limits. For example, with
		// limits -200..200 and bounds yMin -50, yMax 80, the range is -150..120. x keeps the
		// caller's value.
		pos.y = RXRandom.Range(lowerlimit - p.bounds.yMin,upperlimit - p.bounds.yMax );
		ConsoleLog.Log("Random Range " + ((lowerlimit - p.bounds.yMin).ToString() + "," +  (upperlimit - p.bounds.yMax).ToString() +  "  = " + pos.y.ToString()));
		int i = 1;
		// GetComponentsInChildren includes the root Transform, which is skipped. Each descendant
		// gets a running number added to its name, is moved under parent, and is placed at pos
		// plus its own position times SpriteScale.
		foreach (Transform child in go.transform.GetComponentsInChildren<Transform>())
		{
			if(child.gameObject == go)
				continue;
			
			child.gameObject.name += i;
			child.gameObject.transform.parent = parent.transform;
			child.gameObject.transform.position = pos.ToVector3() + ((child.position * Main.Instance.SpriteScale));
			i++;
		}
		// Only the emptied root is destroyed; the moved children remain under parent.
		GameObject.Destroy(go);
        return null;
	}
	
	
}
