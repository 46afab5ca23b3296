/*
 * Fills the credits popup that the PopupComponent base provides: a title, two link buttons, a
 * music attribution block and a footer. Everything is placed in one sprite container, with
 * positions multiplied by SpriteScale and sizes by FontScale. The buttons open external web pages
 * in the system browser; the stage callbacks do nothing.
 */
using UnityEngine;
public class CreditsPage : PopupComponent
{
	protected GameObject buttons;
	
	
	public void Start()
	{

		FContainer container = Popup.GetSpriteContainer();
		
		FDFontLabel title = new FDFontLabel("LuckiestGuy", Language.Get("Credits"),40 * Main.Instance.FontScale);
		title.color = Color.black;
		title.SetPosition(0,250 * Main.Instance.SpriteScale);
		container.AddChild(title);
		
		
		GameObject btn1 = EntityFactory.CreateButtonGameObject(Popup, new Vector2(-150 * Main.Instance.SpriteScale,100 * Main.Instance.SpriteScale), OnBtnStudio, "Nimbus Studio","slicebtngrey.png","slicebtngrey.png","LuckiestGuy",Color.white,Color.black,24,true,250,100);
		StdButtonComponent btn1comp = btn1.GetComponent<StdButtonComponent>();
		btn1comp.Btn.label.color = Color.black;
		
		// The button's text is empty, so its face is the logo sprite added as a child. Its
		// GameObject is named just "btn", because the name is "btn" followed by the text.
		GameObject btn2 = EntityFactory.CreateButtonGameObject(Popup, new Vector2(150 * Main.Instance.SpriteScale,100 * Main.Instance.SpriteScale), OnBtnTelleza, "","slicebtngrey.png","slicebtngrey.png","LuckiestGuy",Color.white,ColorTools.ColorFromHexa(0xd83c26),24,true,250,100);
		StdButtonComponent btn2comp = btn2.GetComponent<StdButtonComponent>();
		btn2comp.Btn.AddChild(new FSprite("dijikologo.png"));

	    string mentionAttribution = "Music<br/><br/>\"Run Amok\" Kevin MacLeod (incompetech.com)<br/><br/>Licensed under Creative Commons: By Attribution 3.0<br/>http://creativecommons.org/licenses/by/3.0/";

	    // The pseudo-HTML wraps the text in a black style. The br tags give the line breaks, and
	    // the 700-unit scaled width sets where lines wrap. The font size is truncated to an int.
	    FPseudoHtmlText mentionAttributionText =  new FPseudoHtmlText("LuckiestGuy",(int)(20 * Main.Instance.FontScale),"<style text-color='#000000'>"+mentionAttribution+"</style>", new FTextParams(), 700 * Main.Instance.SpriteScale, PseudoHtmlTextAlign.Left);
	    mentionAttributionText.x = 0f;
	    mentionAttributionText.y = -50 * Main.Instance.SpriteScale;
	    container.AddChild(mentionAttributionText);


	    FDFontLabel footer = new FDFontLabel("LuckiestGuy", "©2014 Nimbus Studio + Telleza",20 * Main.Instance.FontScale);
		footer.color = Color.black;
		footer.SetPosition(0,-250 * Main.Instance.SpriteScale);
		container.AddChild(footer);
		
		
	}
	
	
	
	private void OnBtnStudio()
	{
        Application.OpenURL("http://www.nimbus-studio.example/");
	}
	private void OnBtnTelleza()
	{
        Application.OpenURL("http://www.telleza.example/");
	}
	

	
	public void HandleAddedToStage()
	{
		
	}

	public void HandleRemovedFromStage()
	{
		
	}
	

}
