/*
 * Keeps one shared console that lists registered commands as stacked rows in its own container,
 * and shows or hides that container on the Futile stage. A command runs when the player presses
 * its number key from 1 to 5 or touches its row, and the console closes after it runs. AddCommand
 * numbers commands from 1 in the order they are added.
 */
using System.Collections.Generic;
using UnityEngine;


public class Console
{
	/// <summary>
	/// Tracks whether the container is on the stage, and Toggle and Close keep it in step with
	/// their add and remove calls.
	/// </summary>
	protected bool active = false;
	protected FContainer consolecontainer = new FContainer();
    protected List<ConsoleCommand> commandlist = new List<ConsoleCommand>();

    private static Console m_instance = new Console();
    public static Console Instance
    {
        get {
            return m_instance;
        }
    }
	public FContainer Container
	{
		get
		{
			return consolecontainer;
		}
	}

	public Console ()
	{
	}

    public void AddCommand(string name, System.Action a)
    {
        ConsoleCommand newCommand = new ConsoleCommand(commandlist.Count + 1, name, a);
        commandlist.Add(newCommand);

        // Rows stack downward from the top of the screen, so the third command sits at screen
        // height minus 180.
        newCommand.SetPosition(0, Futile.screen.height - commandlist.Count * 60);
        consolecontainer.AddChild(newCommand);
    }

    public void HandleKeyEvent()
	{
		// A key with no command of its number does nothing.
		if(UnityEngine.Input.GetKeyDown(KeyCode.Alpha1) && commandlist.Count > 0)
		{
			commandlist[0].Command();
			Instance.Close();
		}
		if(UnityEngine.Input.GetKeyDown(KeyCode.Alpha2) && commandlist.Count > 1)
		{
			commandlist[1].Command();
			Instance.Close();
		}
		if(UnityEngine.Input.GetKeyDown(KeyCode.Alpha3) && commandlist.Count > 2)
		{
			commandlist[2].Command();
			Instance.Close();
		}
		if(UnityEngine.Input.GetKeyDown(KeyCode.Alpha4) && commandlist.Count > 3)
		{
			commandlist[3].Command();
			Instance.Close();
		}
		if(UnityEngine.Input.GetKeyDown(KeyCode.Alpha5) && commandlist.Count > 4)
		{
			commandlist[4].Command();
			Instance.Close();
		}
	}
	
	public void Toggle()
	{
		if(!active)
		{
			Futile.stage.AddChild(Container);
		}
		else
		{
			Futile.stage.RemoveChild(Container);
		}
		active = !active;

		ConsoleLog.Log(active?"Console ON":"Console OFF");
	}

	public void Close()
	{
		if(active)
		{
			Futile.stage.RemoveChild(Container);
			active = false;
		}

	}
}
