using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// A new GameObject under parent; like any new GameObject it starts at the world origin.
    /// </summary>
    public static GameObject CreateChild(this GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// The Container of the object's ISpriteContainer component, or null when it has none.
    /// </summary>
    public static FContainer GetSpriteContainer(this GameObject go)
    {
        ISpriteContainer spritecontainer = go.GetComponent(typeof(ISpriteContainer)) as ISpriteContainer;
        return spritecontainer != null ? spritecontainer.Container : null;
    }

    public static Vector3 ToVector3(this Vector2 v)
    {
        return new Vector3(v.x, v.y, 0f);
    }
}
