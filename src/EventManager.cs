/*
 * A single static instance holds the game-wide events. Each event has a raise method that checks
 * for subscribers before calling, and the instance also tracks the current selection. Invoker and
 * KeyPressedInvoker build deferred actions on the Update event: each subscribes itself on
 * construction and unsubscribes after running once. They fire only while something calls DoUpdate
 * each frame.
 */
using System;
using UnityEngine;

class EventManager
{
	private static EventManager m_eventManager = new EventManager();

    public static EventManager Instance
    {
		get { return m_eventManager; }
	}

	public event UpdateTickDelegate StepLogic;
	public event UpdateTickDelegate Update;
	public event SimpleDelegate OnEnterBackGround;
	public event SimpleDelegate OnEnterForeGround;
	public event SimpleDelegate OnProfileChanged;
	public event SimpleDelegate OnProfileLoaded;
	public event SimpleDelegate OnReceiveMessages;
	public event SimpleDelegate OnFacebookLoaded;
	public event ObjectDelegate OnSelectObject;
	public event SimpleDelegate OnUnSelectObject;
	public event SimpleDelegate OnPlayerDie;
	
	
	public object SelectedObject;

    public void DoStepLogic(float _fDelta)
    {
        if(StepLogic != null)
            StepLogic(_fDelta);
    }
    public void DoUpdate(float _fDelta)
    {
        if(Update != null)
            Update(_fDelta);
    }

	public void EnterBackGround()
    {
        if(OnEnterBackGround != null)
            OnEnterBackGround();
    }

	public void EnterForeGround()
    {
        if(OnEnterForeGround != null)
            OnEnterForeGround();
    }

	public void ProfileChanged()
    {
        if(OnProfileChanged != null)
            OnProfileChanged();
    }
    public void ProfileLoaded()
    {
        if(OnProfileLoaded != null)
            OnProfileLoaded();
    }

	public void ReceiveMessages()
    {
        if(OnReceiveMessages != null)
            OnReceiveMessages();
    }


	public void FacebookLoaded()
    {
        if(OnFacebookLoaded != null)
            OnFacebookLoaded();
    }

    public void PlayerDie()
    {
		if(OnPlayerDie != null)
			OnPlayerDie();
	}
	
	/// <summary>
	/// OnUnSelectObject is raised on every call. Passing the current selection clears it, so
	/// selecting A and then A again leaves null. A different object becomes the selection and
	/// raises OnSelectObject, unless that object is null.
	/// </summary>
	public void SelectObject(object o)
    {
        if(OnUnSelectObject != null)
            OnUnSelectObject();

        if(o != SelectedObject)
        {
                SelectedObject = o;
                if (o!=null && OnSelectObject != null)
                OnSelectObject(o);

            }
        else
        {
                SelectedObject = null;

        }


    }

	
	// invoke an action in the next frame
	public Invoker InvokeNextFrame(System.Action a)
	{
		// With a timer of 0, the first DoUpdate tick takes it to -dt and runs the action.
		return new Invoker(a);
	}

	// invoke an action after a certain time
	public Invoker InvokeInTime(float time, System.Action a)
	{
		return new Invoker(a,time);
        }


	// invoke when a key is pressed or touch happens
	public KeyPressedInvoker InvokeOnKeyPressed(System.Action a)
	{
		return new KeyPressedInvoker(a);
    }






}

public class Invoker
{
	protected System.Action a;
	protected float timer;

	public Invoker(System.Action a,float timer = 0)
	{
		this.a = a;
		this.timer = timer;
		EventManager.Instance.Update += Update;
	}

	protected void Update(float dt)
	{
		// Counts down by frame delta. For example, InvokeInTime(1.0) with dt 0.016 leaves 0.008
		// after 62 ticks and runs on the 63rd.
		timer-=dt;
		if(timer <= 0)
		{
			Execute();
		}
	}

	/// <summary>
	/// Exceptions are logged, not rethrown, and the finally block unsubscribes. The action
	/// therefore runs at most once through Update, even when it throws. Calling Execute directly
	/// runs it early.
	/// </summary>
	public void Execute()
	{
		try
		{
			a();
		}
		catch(Exception e)
		{
			ConsoleLog.Log("Error invoking action " + e.Message + "\n"+e.StackTrace);
		}
		finally
		{
			EventManager.Instance.Update -= Update;
		}
	}

	public void Cancel()
	{
		// Stops the pending action without running it.
		EventManager.Instance.Update -= Update;
	}


}

public class KeyPressedInvoker
{
	protected System.Action a;
	
	public KeyPressedInvoker(System.Action a)
	{
		this.a = a;
		EventManager.Instance.Update += Update;
	}
	
	protected void Update(float dt)
	{
		// Input.anyKey is true while any key or mouse button is held. The action runs on the first
		// such tick and then unsubscribes.
		if(Input.anyKey)
		{
			try
			{
				a();
			}
			catch(Exception e)
			{
				ConsoleLog.Log("Error invoking action " + e.Message + "\n"+e.StackTrace);
			}
			finally
			{
				EventManager.Instance.Update -= Update;
			}
		}
         }




}
