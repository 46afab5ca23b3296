/*
 * Data types for frame animations: an FSprite that holds named FAnimation entries, each a list of
 * FFrame values pairing a frame index with an atlas element.
 */
using UnityEngine;
using System.Collections.Generic;

public class FAnimatedSprite : FSprite
{
	public Dictionary<string,FAnimation> animations = new Dictionary<string, FAnimation>();

	public FAnimatedSprite(string elementName) : base(elementName) {}
}
//-------------------------------------------------------------
// FFrame
//-------------------------------------------------------------
public struct FFrame
{
	public int index;
	public FAtlasElement element;

	public FFrame(int i, FAtlasElement e)
	{
		index = i;
		element = e;
	}
	public class FFrameComparer : IComparer<FFrame>
	{
        public int Compare(FFrame f1,FFrame f2)
        {
                // Sorts frames by ascending index. For example, indexes 3 and 7 give -4, so frame
                // 3 comes first.
                return f1.index - f2.index;
        }
	}
}
//-------------------------------------------------------------
// FAnimation
//-------------------------------------------------------------
public class FAnimation
{
	public string name;
	public List<FFrame> frames;
	
	public FAnimation()
	{
		frames = new List<FFrame>();
	}
}
