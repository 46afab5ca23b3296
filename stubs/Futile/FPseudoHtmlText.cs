// Replacement for the pseudo-HTML text Futile extension's FPseudoHtmlText and PseudoHtmlTextAlign (written from the game's calls).
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public enum PseudoHtmlTextAlign {
    Left,
    Center
}

/// <summary>
/// A block of text centred on the node: one label per line ("\n" or &lt;br/&gt;), each line
/// fontSize + lineOffset high, in the colour of &lt;style text-color='#rrggbb'&gt; where it starts
/// (white outside any style). Left alignment starts the lines at -maxWidth/2. Lines are not
/// wrapped to maxWidth: there are no glyph widths.
/// </summary>
public class FPseudoHtmlText : FContainer {
    private string _fontName;
    private int _fontSize;
    private float _maxWidth;
    private PseudoHtmlTextAlign _align;
    private float _lineOffset;

    public float height { get; private set; }

    public FPseudoHtmlText(string fontName, int fontSize, string text, FTextParams textParams, float maxWidth, PseudoHtmlTextAlign align, float lineOffset = 0f) {
        _fontName = fontName;
        _fontSize = fontSize;
        _maxWidth = maxWidth;
        _align = align;
        _lineOffset = lineOffset;
        SetText(text);
    }

    public void SetText(string text) {
        RemoveAllChildren();
        List<string> lines = new List<string>();
        List<Color> colors = new List<Color>();
        Stack<Color> outer = new Stack<Color>();
        Color current = Color.white, lineColor = current;
        StringBuilder line = new StringBuilder();
        text = (text ?? "").Replace("<br/>", "\n");
        for (int i = 0; i < text.Length; i++) {
            int close = text[i] == '<' ? text.IndexOf('>', i) : -1;
            if (close > i) {
                string tag = text.Substring(i + 1, close - i - 1);
                if (tag.StartsWith("/")) {
                    current = outer.Count > 0 ? outer.Pop() : Color.white;
                } else if (!tag.EndsWith("/")) {
                    outer.Push(current);
                    int hex = tag.IndexOf("text-color='#");
                    if (hex >= 0 && hex + 19 <= tag.Length) {
                        uint rgb = uint.Parse(tag.Substring(hex + 13, 6), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        current = new Color((rgb >> 16) / 255f, ((rgb >> 8) & 0xff) / 255f, (rgb & 0xff) / 255f, 1f);
                    }
                }
                i = close;
            } else if (text[i] == '\n') {
                lines.Add(line.ToString());
                colors.Add(lineColor);
                line.Length = 0;
            } else {
                if (line.Length == 0) {
                    lineColor = current;
                }
                line.Append(text[i]);
            }
        }
        if (text.Length > 0) {
            lines.Add(line.ToString());
            colors.Add(lineColor);
        }

        float lineHeight = _fontSize + _lineOffset;
        height = lines.Count * lineHeight;
        for (int k = 0; k < lines.Count; k++) {
            if (lines[k].Trim().Length == 0) {
                continue;
            }
            FDFontLabel label = new FDFontLabel(_fontName, lines[k], _fontSize);
            label.color = colors[k];
            if (_align == PseudoHtmlTextAlign.Left) {
                label.anchorX = 0f;
                label.x = -_maxWidth / 2f;
            }
            label.y = height / 2f - (k + 0.5f) * lineHeight;
            AddChild(label);
        }
    }
}
