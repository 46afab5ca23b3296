// Replacement for the dynamic-font Futile extension's FDFontLabel and FDynamicFont (written from the game's calls).
using System.Collections.Generic;

/// <summary>A label in a dynamic (TrueType) font at a size; the text is all that shows here.</summary>
public class FDFontLabel : FLabel {
    public FDFontLabel(string fontName, string text, float fontSize) : base(fontName, text) {
    }
}

public static class FDynamicFont {
    private static HashSet<string> _loadedFonts = new HashSet<string>();

    // There are no font files: loading only records the name.
    public static void LoadDynamicFont(string fontName) {
        _loadedFonts.Add(fontName);
    }
}
