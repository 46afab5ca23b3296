// Replacement for the dynamic-font Futile extension's FDFontLabel and FDynamicFont (written from the game's calls).
/// <summary>A label in a dynamic (TrueType) font at a size; the text is all that shows here.</summary>
public class FDFontLabel : FLabel {
    public FDFontLabel(string fontName, string text, float fontSize) : base(fontName, text) {
    }
}

public static class FDynamicFont {
    // There are no font files and no glyphs: nothing to load.
    public static void LoadDynamicFont(string fontName) {
    }
}
