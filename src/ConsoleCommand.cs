/*
 * Builds one console row: a half-transparent black 250 by 60 backdrop with a white label showing
 * the row's number and name. It registers as a touch target only while it is on the stage and
 * claims a touch that begins inside the backdrop. When that touch ends, it runs its action and
 * closes the shared console.
 */
using UnityEngine;

public class ConsoleCommand : FContainer, FSingleTouchableInterface, FCapturedTouchableInterface
{

    protected string name;

    protected FSprite overlay;

    protected System.Action action;

    public ConsoleCommand(int number, string n, System.Action a)
    {
        name = n;
        action = a;

        overlay = new FSprite("bgblack.png");

        overlay.anchorX = 0f;
        overlay.anchorY = 0f;
        overlay.width = 250f;
        overlay.height = 60f;
        overlay.alpha = 0.5f;


        AddChild(overlay);


        // The label reads the number, two spaces, then the name, so number 2 and name Reset give
        // "2  Reset".
        FDFontLabel commandname = new FDFontLabel("arial", number.ToString() + "  " + name, 20);
        commandname.anchorY = 0.5f;
        commandname.alignment = FLabelAlignment.Left;
        commandname.x = 10;
        commandname.y = 40;
        commandname.color = Color.white;
        AddChild(commandname);

    }

    public System.Action Command
    {
        get
        {
            return action;
        }
    }

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();
        Futile.touchManager.AddSingleTouchTarget(this);
    }

    public override void HandleRemovedFromStage()
    {
        Futile.touchManager.RemoveSingleTouchTarget(this);
        base.HandleRemovedFromStage();
    }

    /// <summary>
    /// Returning true claims the touch for this row, and the row refuses it while it is hidden or
    /// while its backdrop is off the stage.
    /// </summary>
    public bool HandleSingleTouchBegan(FTouch touch)
    {
        if (!isVisible)
        {
            return false;
        }

        if (overlay.stage == null)
        {
            return false;
        }

        Vector2 lposition = overlay.StageToLocal(touch.position);

        //only register the collision if it's a touch that began in our area
        if (overlay.textureRect.Contains(lposition))
        {
            return true;
        }

        return false;
    }

    public void HandleSingleTouchMoved(FTouch touch)
    {
    }

    /// <summary>
    /// This runs wherever the touch ends, because only the start position is checked.
    /// </summary>
    public void HandleSingleTouchEnded(FTouch touch)
    {
        if (action != null)
        {
            action();
        }
        Console.Instance.Close();
    }
    public void HandleSingleTouchCanceled(FTouch touch)
    {
    }
}
