/*
 * Callback signatures: no arguments, a frame's dt, an object, or a GameObject.
 */
using UnityEngine;

public delegate void SimpleDelegate();

public delegate void UpdateTickDelegate(float dt);

public delegate void ObjectDelegate(object o);

public delegate void GameObjectDelegate(GameObject go);
