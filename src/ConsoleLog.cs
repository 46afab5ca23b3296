/*
 * Receives every Unity log message through the registered callback. Each message goes both to a
 * log file under the persistent data path and to a ten-line ring buffer shown on a full-screen
 * overlay. An exception also puts its message and stack trace on the overlay and shows it, with
 * buttons to close it or send the log by mail. Sending reads the whole file back, recreates the
 * file empty and opens a mailto link whose body holds the version, the profile id and the log
 * text. Until InitInstance has run, Instance is null and HandleLog drops messages.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class ConsoleLog
{
	protected bool active;
    protected FContainer consolelogcontainer = new FContainer();

	protected FSprite overlay;

	protected StreamWriter logfile;

	protected FPseudoHtmlText consoleexceptiontxt;
    protected List<string> logtexts = new List<string>();
    protected int maxlines = 10;
    /// <summary>
    /// This is the slot the next line overwrites, which is also the oldest line.
    /// </summary>
    protected int cursor = 0;

	public ConsoleLog ()
	{
		// With false, the setter only removes the container and never touches the text, which does
		// not exist yet at this point.
		Active = false;
		Application.RegisterLogCallback(HandleLog);

        // Prefills the buffer so UpdateText always finds maxlines entries.
        for (int i = 0; i < maxlines; i++)
        {
            logtexts.Add(string.Empty);
        }

		overlay = new FSprite("bgblack.png");
		overlay.anchorX = 0f;
		overlay.anchorY = 0f;
		overlay.x = -5;
		overlay.y = -5;
		overlay.width = Futile.screen.width + 10f;
		overlay.height = Futile.screen.height + 10f;
		overlay.alpha = 0.5f;
        consolelogcontainer.AddChild(overlay);

        consoleexceptiontxt = new FPseudoHtmlText("arial", 20, string.Empty, new FTextParams(), Futile.screen.width - 20, PseudoHtmlTextAlign.Center, 0f);
        consoleexceptiontxt.x = Futile.screen.halfWidth;
        consoleexceptiontxt.y = Futile.screen.halfHeight;
        consolelogcontainer.AddChild(consoleexceptiontxt);

		StdButton sendbtn = new StdButton(Language.Get("Send Log"),true);
		StdButton closebtn = new StdButton(Language.Get("Close"),true);
		sendbtn.SignalRelease += b => SendLog();
		closebtn.SignalRelease += b =>  CloseException();
		sendbtn.SetPosition(Futile.screen.width - sendbtn.GetWidth(), sendbtn.GetHeight());
		closebtn.SetPosition(sendbtn.GetWidth(), sendbtn.GetHeight());
        consolelogcontainer.AddChild(sendbtn);
        consolelogcontainer.AddChild(closebtn);


        // CreateText overwrites any log left in the file from an earlier run.
        logfile = File.CreateText(LogFileName);
	}

	private static ConsoleLog m_instance = null;
	public static ConsoleLog Instance
	{
		get
		{
			return m_instance;
		}
	}

	public static void InitInstance()
	{
		m_instance = new ConsoleLog();
	}

	/// <summary>
	/// The setter removes the container first so that setting true twice does not add it twice, and
	/// turning the log on rebuilds the text before showing it.
	/// </summary>
	public bool Active
	{
		set
		{
			Futile.stage.RemoveChild(consolelogcontainer);
			active = value;
			if(active)
			{
				UpdateText();
				Futile.stage.AddChild(consolelogcontainer);
			}
		}
		get
		{
			return active;
		}
	}

	public string LogFileName
	{
		get
		{
			return Application.persistentDataPath + "/log";
		}
	}

	protected void UpdateText()
	{
        string totLog = string.Empty;
        for (int i = 0; i < maxlines; i++)
        {
            // Reading from cursor onward lists lines oldest first: with cursor 3, this reads slots
            // 3 to 9 and then 0 to 2.
            totLog += logtexts[(cursor+i)%maxlines] + "\n";
        }
        consoleexceptiontxt.SetText(totLog);
        consoleexceptiontxt.y = Futile.screen.height-consoleexceptiontxt.height/2;
	}

	/// <summary>
	/// Flushes after each line so the file holds every message written so far. It then overwrites
	/// the oldest slot, advances the cursor, and redraws only while the text is on the stage.
	/// </summary>
	protected void DebugLog(string text)
	{
		logfile.Write(text+"\n");
		logfile.Flush();

        logtexts[cursor] = text;
        cursor = (cursor + 1) % maxlines;

        if (consoleexceptiontxt.isVisible && consoleexceptiontxt.stage != null)
        {
            UpdateText();
        }
	}

	protected void HandleLog(string logString, string stackTrace, LogType type)
	{
        if (Instance == null)
        {
            return;
        }
		switch(type)
		{
            case LogType.Exception:
            {
				Instance.DebugLog(logString);
				Instance.DebugLog(stackTrace);
                // Replaces the ring-buffer view with just this exception until UpdateText runs
                // again.
                consoleexceptiontxt.SetText(logString + "\n" + stackTrace);

				Futile.stage.AddChild(consolelogcontainer);
                break;
            }
			default:
			{
				Instance.DebugLog(logString);
				break;
            }
		}
	}

	public static void Log(string text)
	{
		Debug.Log(text);
	}

	/// <summary>
	/// The writer must be closed before the same file is read. The file is then recreated empty, so
	/// a log that has been sent is not sent again.
	/// </summary>
	protected string DumpLogFile()
	{
        logfile.Close();
        StreamReader reader = new StreamReader(LogFileName);
        string res = reader.ReadToEnd();
        reader.Close();
        logfile = File.CreateText(LogFileName);
		return res;
	}



	public void CloseException()
	{
        Futile.stage.RemoveChild(consolelogcontainer);
	}

	public void SendLog()
	{
		ConsoleLog.Log("SendLog");

        Futile.stage.RemoveChild(consolelogcontainer);
		
		string logdump = Instance.DumpLogFile();

		string email = "bugreports@example.com";
		string subject = MyEscapeURL("[FrontWarsLog]");
        string body = MyEscapeURL("Please describe the bug here: \n\n\n----" + BundleVersionBindings.BundleVersion + "\n" + Main.Instance.Profile.GamecenterId + "\n\n" + logdump);


		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
	}

	private string MyEscapeURL (string url)
	{
		// EscapeURL writes spaces as '+', while a mailto link expects %20.
		return WWW.EscapeURL(url).Replace("+","%20");
	}

}
