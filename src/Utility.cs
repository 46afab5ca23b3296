/*
 * Helpers shared across the game. There are extensions that read typed values from JSON-style
 * dictionaries and swap Futile sprite elements. There are small generic holders and a shuffle bag
 * that draws each item once per pass. A button and a slice sprite scale their sizes by
 * Main.Instance.SpriteScale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region DictionaryExtensions
public static class DictionaryExtensions
{
	/// <summary>
	/// Uses a direct cast, which unboxes only to the exact stored type, so a boxed long read as int
	/// fails. It then logs and returns default(T). A missing key also gives default(T).
	/// </summary>
	public static T GetFieldValue<T>(this Dictionary<string, object> dic, string field)
	{
		if(dic.ContainsKey(field))
		{
			try
			{
			return (T)dic[field];
			}
			catch(Exception exception)
			{
				ConsoleLog.Log("Error trying to cast "+dic[field].GetType().ToString()+" into type "+typeof(T).ToString()+" : "+exception.Message);
			}
		}
		return default(T);
	}
	/// <summary>
	/// A call like GetFieldValue("x", 5) with an int default binds to the non-generic int overload
	/// below, because C# prefers a non-generic method when both match equally.
	/// </summary>
	public static T GetFieldValue<T>(this Dictionary<string, object> dic, string field, T defaultvalue)
	{
		if(dic.ContainsKey(field))
		{
			try
			{
			return (T)dic[field];
			}
			catch(Exception exception)
			{
				ConsoleLog.Log("Error trying to cast "+dic[field].GetType().ToString()+" into type "+typeof(T).ToString()+" : "+exception.Message);
			}
		}
		return defaultvalue;
	}
	public static int GetFieldValue(this Dictionary<string, object> dic, string field, int defaultvalue = 0)
	{
		if(dic.ContainsKey(field))
		{
			try
			{
			// Convert.ToInt32 accepts any convertible value, so long, double and numeric strings
			// all work; a double 3.6 becomes 4.
			return Convert.ToInt32(dic[field]);
			}
			catch(Exception exception)
			{
				ConsoleLog.Log("Error trying to cast "+dic[field].GetType().ToString()+" into type "+typeof(int).ToString()+" : "+exception.Message+" : "+dic[field].ToString());
			}
		}
		return defaultvalue;
	}

	public static string Dump(this Dictionary<string, object> dic)
	{
		string ret = "{";
		foreach(KeyValuePair<string, object> entry in dic)
		{
			// Each entry becomes "{key=value}" followed by a newline, and the whole is wrapped in
			// one outer pair of braces.
			ret += "{"+entry.Key+"="+entry.Value.ToString();
			ret += "}\n";
		}
		ret += "}\n";
		return ret;
	}
}
#endregion

public static class FutileExtensions
{
	public static void ChangeElement(this FSprite sprite, string elementname)
	{
		// Skips the lookup and HandleElementChanged when the element is already shown.
		if(sprite.element.name != elementname)
		{
			sprite.element = Futile.atlasManager.GetElementWithName(elementname);
			sprite.HandleElementChanged();
		}
	}
	/// <summary>
	/// The cast makes the call bind to the FSprite overload; without it this method would call
	/// itself endlessly.
	/// </summary>
	public static void ChangeElement(this FAnimatedSprite sprite, string elementname)
	{
		((FSprite)sprite).ChangeElement(elementname);
	}
	public static float GetWidth(this FSprite sprite)
	{
		return sprite.width;
	}
	public static float GetHeight(this FSprite sprite)
	{
		return sprite.height;
	}
}

public class Pair<T, U> {
    public Pair() {
    }

    public Pair(T first, U second) {
        this.First = first;
        this.Second = second;
    }

    public T First {get;set;}
    public U Second {get;set;}
};

/// <summary>
/// These tuples are declared in the global namespace, so code there resolves Tuple to them ahead of
/// System.Tuple. Each larger arity inherits the smaller one, so a three-item tuple can be passed
/// where a two-item one is expected.
/// </summary>
public class Tuple<T1>
{
	public Tuple (T1 item1)
	{
		Item1 = item1;
	}
	public T1 Item1 { get; set; }
}
public class Tuple<T1, T2>: Tuple<T1>
{
	public Tuple (T1 item1, T2 item2): base(item1)
	{
		Item2 = item2;
	}
	public T2 Item2 { get; set; }
}

public class Tuple<T1, T2, T3>: Tuple<T1, T2>
{
	public Tuple (T1 item1, T2 item2, T3 item3) : base (item1, item2)
	{
		Item3 = item3;
	}
	public T3 Item3 { get; set; }
}

/// <summary>
/// Returns items in random order without repeats within a pass. Each Next call finishes one step of
/// an incremental Fisher-Yates shuffle.
/// </summary>
public class ShuffleBag<T>
{
	public ShuffleBag() 
	{
		cursor = 0;
	}
	
	public List<T>		Items
	{
		get { return items; }
	}
	
	/// <summary>
	/// Adds number copies, so an item added with 3 is drawn three times per pass; number 0 adds
	/// nothing.
	/// </summary>
	public void Add(T item, uint number = 1)
	{
		for(uint i = 0; i < number; ++i)
			items.Add(item);
	}
	
	public T Next()
	{
		// Picks from the not-yet-drawn part [cursor, Count) and swaps the choice into the cursor
		// slot. With A, B and C, three calls return each once. The cursor then wraps to 0, so the
		// next pass reshuffles all items.
		int newIndex = UnityEngine.Random.Range(cursor,items.Count);
		T ret = items[newIndex];
		items[newIndex] = items[cursor] ;
		items[cursor]=ret;
		cursor++;
		if(cursor == items.Count)
			cursor=0;
		return ret;
	}
	
	private int					cursor;
	private List<T> 			items = new List<T>();
}

public class StdButton : FButton
{
	/// <summary>
	/// Chains to the full constructor with a 250 by 100 grey slice scaled by SpriteScale, the click
	/// sound and a slice inset of 50 times the scale, truncated to int, so a scale of 0.75 gives
	/// 37.
	/// </summary>
	public StdButton(string txt, bool sliced = true) : this(250 * Main.Instance.SpriteScale,100* Main.Instance.SpriteScale,"slicebtngrey.png", "slicebtngrey.png", "slicebtngrey.png",  "Click", (int)(50 * Main.Instance.SpriteScale), sliced)
	{
		AddLabel("LuckiestGuy", txt.ToUpper(), Color.black);
	}
	public StdButton(string txt, string btnnormal, string btnclicked, string fontName, Color color, int fontSize = 32, bool sliced = true) : this(250 * Main.Instance.SpriteScale,100* Main.Instance.SpriteScale,btnnormal, btnclicked, btnclicked,  "Click", (int)(50 * Main.Instance.SpriteScale), sliced)
	{
		AddLabel(fontName, txt.ToUpper(), color, fontSize);
	}
	public StdButton(float width, float height, string txt, string btnnormal, string btnclicked, string fontName, Color color, int fontSize = 32, bool sliced = true) : this(width * Main.Instance.SpriteScale, height* Main.Instance.SpriteScale,btnnormal, btnclicked, btnclicked,  "Click", (int)(50 * Main.Instance.SpriteScale), sliced)
	{
		AddLabel(fontName, txt.ToUpper(), color, fontSize);
	}
	public StdButton(float width, float height, string btnnormal, string btnclicked, bool sliced = true) : this(width * Main.Instance.SpriteScale, height * Main.Instance.SpriteScale, btnnormal, btnclicked, btnclicked,  "Click", (int)(50 * Main.Instance.SpriteScale), sliced)
	{
	}
	
	/// <summary>
	/// Passes a zero size and sliced false, so the button is a plain sprite at its element's
	/// natural size.
	/// </summary>
	public StdButton(string btnnormal, string btnclicked) : this(0, 0, btnnormal, btnclicked, btnclicked, "Click", (int)(50 * Main.Instance.SpriteScale), false)
	{
	}
	
	public StdButton(float width, float height, string upElementName, string downElementName, string overElementName, string clickSoundName, int sliceSize = 16, bool sliced = true)
	{
		_upElement = Futile.atlasManager.GetElementWithName(upElementName);
		_downElement = Futile.atlasManager.GetElementWithName(downElementName);
		// A non-null over element enables hover handling, which is why the update listener below
		// is registered only in that case.
		if(overElementName != null)
		{
			_overElement = Futile.atlasManager.GetElementWithName(overElementName);
			_supportsOver = true;
		}
		if(sliced)
			_sprite = new FSliceSprite(_upElement.name, width, height, sliceSize, sliceSize, sliceSize, sliceSize);
		else
			_sprite = new FSprite(_upElement.name);
		_sprite.anchorX = _anchorX;
		_sprite.anchorY = _anchorY;		
		AddChild(_sprite);
		// Touches are tested against the sprite's texture rectangle as it is at construction.
		_hitRect = _sprite.textureRect;
		
		_clickSoundName = clickSoundName;
		EnableSingleTouch();
		if(_supportsOver)
		{
	       	 ListenForUpdate(HandleUpdate);
		}
	}
	
	public float GetWidth()
	{
		return sprite.width;
	}
	public float GetHeight()
	{
		return sprite.height;
	}
	
	public override FLabel AddLabel(string fontName, string text, Color color)
	{
		return AddLabel(fontName, text, color, 32);
	}
	
	public FLabel AddLabel(string fontName, string text, Color color, int fontSize)
	{
		if(_label != null)
			RemoveChild(_label);
		// Any previous label is removed first, so a button shows at most one label. The font size
		// is multiplied by FontScale.
		_label = new FDFontLabel(fontName, text, fontSize*Main.Instance.FontScale);
		AddChild(_label);
		_label.color = color;
		_label.anchorX = _label.anchorY = 0.5f; 
		// Centres the label on the sprite whatever the anchors are: with anchorX 0 and width 250,
		// x is 125; with anchorX 0.5, x is 0.
		_label.x = -anchorX * _sprite.width + _sprite.width / 2;
		_label.y = -anchorY * _sprite.height + _sprite.height / 2;
		
		return _label;
	}
}

public class StdSlice : FSliceSprite
{
	/// <summary>
	/// Scales the size and all four insets by SpriteScale, so an inset of 16 at scale 2 becomes 32.
	/// </summary>
	public StdSlice (string elementName, float width, float height, float inset) : base(elementName, width * Main.Instance.SpriteScale, height * Main.Instance.SpriteScale, inset * Main.Instance.SpriteScale, inset * Main.Instance.SpriteScale, inset * Main.Instance.SpriteScale, inset * Main.Instance.SpriteScale)
	{
	}
}
