/*
 * Builds a full-screen language picker with four copies of a corner decal framing the screen, a
 * close button that returns to the options popup, and one button per language that Language
 * reports. Pressing a language button switches the language, has Main rebuild its
 * language-dependent pages and then shows the rebuilt main menu.
 */
using System.Collections.Generic;

using UnityEngine;

public class LanguagePage : PageComponent {
    // List of supported languages
    private Dictionary<string, string> languages = new Dictionary<string, string>();
    public LanguagePage() : base() {
    }

    public new void Start() {
        FContainer container = new FContainer();

        // The container sits at screen centre, so decals placed at y of plus or minus halfHeight
        // touch the top and bottom edges, and anchorY keeps each sprite on screen.
        container.x = Futile.screen.halfWidth;
        container.y = Futile.screen.halfHeight;

        // Load shared graphics
        FSprite decaltopright = new FSprite("menudecal.png");
        decaltopright.y = Futile.screen.halfHeight;
        decaltopright.anchorX = 1f;
        decaltopright.anchorY = 1f;
        container.AddChild(decaltopright);

        FSprite decaltopleft = new FSprite("menudecal.png");
        decaltopleft.y = Futile.screen.halfHeight;
        decaltopleft.anchorX = 0f;
        decaltopleft.anchorY = 1f;
        decaltopleft.Mirror = true;
        container.AddChild(decaltopleft);

        FSprite decalbottomright = new FSprite("menudecal.png");
        decalbottomright.y = -Futile.screen.halfHeight;
        decalbottomright.anchorX = 1f;
        decalbottomright.anchorY = 0f;
        container.AddChild(decalbottomright);

        FSprite decalbottomleft = new FSprite("menudecal.png");
        decalbottomleft.y = -Futile.screen.halfHeight;
        decalbottomleft.anchorX = 0f;
        decalbottomleft.anchorY = 0f;
        decalbottomleft.Mirror = true;
        container.AddChild(decalbottomleft);

        AddChild(container);

        // Keys are LanguageCode names and values are each language's name in its own script, used
        // as button labels. A code from GetLanguages with no entry here leaves TryGetValue's out
        // value null, so that button gets a null label.
        languages.Add(LanguageCode.EN.ToString(), "English");
        languages.Add(LanguageCode.FR.ToString(), "Français");
        languages.Add(LanguageCode.DE.ToString(), "Deutsch");
        languages.Add(LanguageCode.NL.ToString(), "Nederlands");
        languages.Add(LanguageCode.ES.ToString(), "Español");
        languages.Add(LanguageCode.PT.ToString(), "Português");
        languages.Add(LanguageCode.IT.ToString(), "Italiano");
        languages.Add(LanguageCode.RU.ToString(), "Русский");
        languages.Add(LanguageCode.ZH.ToString(), "简体中国");
        languages.Add(LanguageCode.ZH_TW.ToString(), "中國傳統");
        languages.Add(LanguageCode.JA.ToString(), "日本の");


        EntityFactory.CreateButtonGameObject(gameObject, new Vector2(Futile.screen.width - 40f * Main.Instance.SpriteScale, Futile.screen.height - 40f * Main.Instance.SpriteScale), OnBtnBack, string.Empty, "btnclose.png", "btnclose.png", "LuckiestGuy", Color.white, Color.black, 24, false, 250, 100);

        int row = 0;
        int posx = -125;
        foreach (string language in Language.GetLanguages()) {
            // Copied on each iteration so that each button's closure captures its own language. In
            // older C# compilers the foreach variable is shared across iterations, and every
            // button would switch to the last language.
            string curlang = language;
            string lang;
            languages.TryGetValue(language, out lang);
            StdButton btnlang = new StdButton(lang, true);
            btnlang.SignalRelease += delegate (FButton b) {
                // LanguageChanged replaces Main's cached pages, so Mainmenupage must be read after
                // it to get the rebuilt page.
                Language.SwitchLanguage(curlang);
                Main.Instance.LanguageChanged();
                Main.Instance.GoToPage(Main.Instance.Mainmenupage, PageTransitionType.Immediate);
            };
            // Buttons stack from the top at steps of one sixth of the screen height. With a screen
            // 768 pixels high, row 0 sits at 640 and row 4 at 128. After five rows the column
            // moves from x offset -125 to +125, scaled by SpriteScale.
            btnlang.SetPosition(Futile.screen.halfWidth + posx * Main.Instance.SpriteScale, Futile.screen.height - (row + 1) * (Futile.screen.height / 6));
            AddChild(btnlang);
            row++;
            if (row == 5) {
                posx = 125;
                row = 0;
            }
        }
    }

    private void Close() {
        Destroy(gameObject);

        // Return to the options popup
        GameObject prevpage = EntityFactory.CreatePage(Main.Instance.gameObject, "OptionsPopup");
        Main.Instance.GoToPage(prevpage);
    }

    private void OnBtnBack() {
        Close();
    }

    public void HandleAddedToStage() {
        Futile.instance.camera.backgroundColor = ColorTools.ColorFromHexa(0xFEDC96);
    }
    public void HandleRemovedFromStage() {
    }
}
