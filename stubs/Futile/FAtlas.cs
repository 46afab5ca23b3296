// Replacement for the Futile 2D framework's FAtlasManager, FAtlas and FAtlasElement (written from the game's calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Only a name and a source size, unlike Futile's element, which also carries its atlas, texture
/// rects and UVs for drawing.
/// </summary>
public class FAtlasElement {
    public string name;
    public Vector2 sourceSize;
}

public class FAtlas {
    public string name { get; private set; }
    // Blank: there are no pixels.
    public Texture texture { get; private set; }
    public List<FAtlasElement> elements { get; private set; }

    internal FAtlas(string name) {
        this.name = name;
        texture = new Texture2D();
        elements = new List<FAtlasElement>();
    }
}

/// <summary>
/// Atlases are lists of element sizes (TextAssets, one `name width height` a line); images get
/// their size from `Atlases/images`. Both are looked up with Futile.resourceSuffix. The 16x16
/// "Futile_White" element is built in.
/// </summary>
public class FAtlasManager {
    private List<FAtlas> _atlases = new List<FAtlas>();
    private Dictionary<string, FAtlasElement> _elementsByName = new Dictionary<string, FAtlasElement>();

    internal FAtlasManager() {
        FAtlas white = new FAtlas("Futile_White");
        AddElement(white, "Futile_White", 16, 16);
        _atlases.Add(white);
    }

    public List<FAtlas> Atlases { get { return _atlases; } }

    public FAtlasElement GetElementWithName(string elementName) {
        FAtlasElement element;
        if (!_elementsByName.TryGetValue(elementName, out element)) {
            throw new ArgumentException("Futile: no atlas element named '" + elementName + "'");
        }
        return element;
    }

    public void LoadAtlas(string atlasPath) {
        FAtlas atlas = new FAtlas(atlasPath);
        foreach (string[] entry in ReadList(atlasPath + Futile.resourceSuffix)) {
            string elementName = entry[0];
            if (Futile.shouldRemoveAtlasElementFileExtensions && elementName.Contains(".")) {
                elementName = elementName.Substring(0, elementName.LastIndexOf('.'));
            }
            AddElement(atlas, elementName, Size(entry[1]), Size(entry[2]));
        }
        _atlases.Add(atlas);
    }

    /// <summary>A single image: an atlas named like it with one element of the same name.</summary>
    public void LoadImage(string imagePath) {
        foreach (string[] entry in ReadList("Atlases/images")) {
            if (entry[0] == imagePath + Futile.resourceSuffix) {
                FAtlas atlas = new FAtlas(imagePath);
                AddElement(atlas, imagePath, Size(entry[1]), Size(entry[2]));
                _atlases.Add(atlas);
                return;
            }
        }
        throw new ArgumentException("Futile: no image '" + imagePath + Futile.resourceSuffix + "' in Atlases/images");
    }

    private void AddElement(FAtlas atlas, string elementName, float width, float height) {
        FAtlasElement element = new FAtlasElement();
        element.name = elementName;
        element.sourceSize = new Vector2(width, height);
        atlas.elements.Add(element);
        _elementsByName[elementName] = element;
    }

    private static List<string[]> ReadList(string path) {
        TextAsset asset = Resources.Load(path) as TextAsset;
        if (asset == null) {
            throw new ArgumentException("Futile: no atlas list at Resources/" + path);
        }
        List<string[]> entries = new List<string[]>();
        foreach (string line in asset.text.Split('\n')) {
            string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 3) {
                entries.Add(parts);
            } else if (parts.Length != 0) {
                throw new FormatException("Futile: bad line in " + path + ": " + line);
            }
        }
        return entries;
    }

    private static float Size(string text) {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
