/*
 * Holds a prefab reference and grid settings, and calls OnPrefabChanged each time Prefab is
 * assigned, even to the same value.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class Pattern:MonoBehaviour
{
	protected Object prefab;

	public int gridresolution = 50;
	public Rect gridRect = new Rect(-480,-320,960,640);
	public Rect bounds = new Rect();
	public SimpleDelegate OnPrefabChanged;

	public Pattern()
	{
	}

	public Object Prefab
	{
		get {return prefab;}
		set {prefab=value; if(OnPrefabChanged!=null) OnPrefabChanged();}
	}
}
