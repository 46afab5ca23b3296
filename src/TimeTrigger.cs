using System;

/// <summary>
/// Counts down on EventManager updates and raises OnEvent(true) once when the time is up.
/// </summary>
public class TimeTrigger
{
    public event Action<bool> OnEvent;

    protected float timer;

    public void Start(float seconds)
    {
        // Stopping first keeps a restarted trigger from counting twice.
        Stop();
        timer = seconds;
        EventManager.Instance.Update += Update;
    }

    public void Stop()
    {
        EventManager.Instance.Update -= Update;
    }

    protected void Update(float dt)
    {
        timer -= dt;
        if (timer <= 0)
        {
            Stop();
            if (OnEvent != null)
                OnEvent(true);
        }
    }
}
