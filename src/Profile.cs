/*
 * Holds the player's profile as a string-keyed dictionary together with a friend cache, queued
 * outgoing messages, message keys to erase and game ids to delete. The profile and friend cache
 * are stored as JSON in PlayerPrefs, and loading falls back to reading the first line of a file
 * under persistentDataPath. Server calls go through Main.Instance.SendJsonRequest with callbacks
 * that update this state. Each pending queue is cleared only when its request succeeds, so a
 * failed batch is sent again on the next call. The constructor subscribes to EventManager events,
 * so an instance starts reacting to Facebook and foreground events as soon as it is created.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;
using System.IO;

using System.Text;

public class Profile
{
	protected Dictionary<string, object>			profile;
	/// <summary>
	/// Outgoing message envelopes built by AddMessage; only a successful sendmessage response
	/// empties this list.
	/// </summary>
	protected List<Dictionary<string, object>>		messagestosend;
	protected List<Dictionary<string, object>>		messagesreceived;	
	protected List<object>							messagestodelete;
	
	/// <summary>
	/// Friend entries keyed by Facebook id when added by OnFacebookLoaded, or by email when added
	/// by GetIdFromFbIdResponse, so one person can appear under both keys.
	/// </summary>
	protected Dictionary<string,object>				friends;
	/// <summary>
	/// Raw Facebook friend dictionaries, each read through its "id" and "name" entries and an
	/// optional "installed" key.
	/// </summary>
	protected List<object>							fbfriends;
	
	protected TimeTrigger							sendprofiletrigger;
	
	public Profile ()
	{
		profile = new Dictionary<string, object>();
		messagestosend = new List<Dictionary<string,object>>();
		messagesreceived  = new List<Dictionary<string,object>>();
		messagestodelete = new List<object>();
		friends = new Dictionary<string, object>();
		fbfriends = new List<object>();
		sendprofiletrigger = new TimeTrigger();
		gametodelete = new List<string>();
		ConsoleLog.Log("New Profile");
		EventManager.Instance.OnFacebookLoaded += new SimpleDelegate(OnFacebookLoaded);
		EventManager.Instance.OnEnterForeGround += new SimpleDelegate(OnEnterForeground);
		sendprofiletrigger.OnEvent += Send;
	}
	
	public Dictionary<string, object>		Dictionary
	{
		get { return profile; }
		set { profile = value; }
	}
	
	public Dictionary<string, object>		Friends
	{
		get { return friends; }
		set { friends = value; }
	}
	
	public List<object>						FbFriends
	{
		get { return fbfriends; }
		// Sorts the assigned list in place by each entry's "name" string, so every entry must be a
		// dictionary with a non-null string name. The caller's list itself is reordered.
		set
		{
			fbfriends = value;
			fbfriends.Sort(
			(a,b) =>
				{
					Dictionary<string,object> friend1 = a as Dictionary<string, object>;
					Dictionary<string,object> friend2 = b as Dictionary<string, object>;
					string name1 = friend1["name"] as string;
					string name2 = friend2["name"] as string;
					return name1.CompareTo(name2);
				}
			);
		}
	}
	
	public List<Dictionary<string, object>>	Messages
	{
		get { return messagesreceived; }
	}
	
	public string							UserID
	{
		// The missing-value fallbacks matter: UserID, Fbid and GamecenterId return string.Empty,
		// which RequestUserId and GetMessages test for, while Username and Email return
		// "localuser".
		get { return (profile.ContainsKey("userid") && profile["userid"] != null ? profile["userid"].ToString() : string.Empty); }
		set	{ profile["userid"] = value; }
	}
	
	public string 							Username
	{
		get { return (profile.ContainsKey("user") && profile["user"] != null ? profile["user"].ToString() : "localuser"); }
		set	{ profile["user"] = value; }
	}
	
	public string 							Email
	{
		get { return (profile.ContainsKey("email") && profile["email"] != null ? profile["email"].ToString() : "localuser"); }
		set	{ profile["email"] = value; }
	}
	
	public string 							Fbid
	{
		get { return (profile.ContainsKey("fbid") && profile["fbid"] != null ? profile["fbid"].ToString() : string.Empty); }
		set	{ profile["fbid"] = value; }
	}
	
	public string 							GamecenterId
	{
		get { return (profile.ContainsKey("gcid") && profile["gcid"] != null ? profile["gcid"].ToString() : string.Empty); }
		set	{ profile["gcid"] = value; }
	}
	
	public Dictionary<string, object>		LocalGames
	{
		get
		{
			// Creates the dictionary on first access and stores it in the profile, so entries
			// callers add are written out by the next Save.
			if(!profile.ContainsKey("localgames"))
			{
				Dictionary<string, object> ret = new Dictionary<string,object>();
				profile["localgames"] = ret;
				return ret;
			}
			else
				return profile["localgames"] as Dictionary<string, object>;

		}
	}
	
	public bool								IsGamecenterAuthenticated
	{
		get { return isauthenticated; }
	}
	protected string FileName
	{
		get { return Application.persistentDataPath+"/profile";	}
	}
	protected string FriendCacheFileName
	{
		get { return Application.persistentDataPath+"/friendcache";	}
	}
	
	protected void	OnEnterForeground()
	{
	}
	
	/// <summary>
	/// Merges each Facebook friend that has an "installed" key into friends under its Facebook id.
	/// Only the key's presence is tested, not its value. An existing entry gets its fbid, name and
	/// installed flag refreshed. A new friend is stored as the Facebook dictionary itself, with
	/// "fbid" added, so both collections share that object.
	/// </summary>
	protected void	OnFacebookLoaded()
	{
		ConsoleLog.Log("OnFacebookLoaded");
		string friendstest = string.Empty;
		foreach(object friend in fbfriends)
		{
			Dictionary<string, object> fb_friend = friend as Dictionary<string, object>;
			bool installed = fb_friend.ContainsKey("installed")? true:false;
			if(installed)
			{
				string name = fb_friend["name"].ToString();
				string userfbid = fb_friend["id"].ToString();
				friendstest += name+" = "+userfbid+"\n";
				
				object frienditem;
				if(friends.TryGetValue(userfbid, out frienditem))
				{
					Dictionary<string,object> frienddico = frienditem as Dictionary<string,object>;
					frienddico["fbid"] = userfbid;
					frienddico["name"] = name;
					frienddico["installed"] = installed;
				}
				else
				{
					fb_friend["fbid"] = userfbid;
					friends.Add(userfbid, fb_friend);
				}
			}
		}
		// The friend cache is written only when at least one friend exists, so an empty result
		// leaves any earlier cache in place.
		if(friends.Count > 0)
			PlayerPrefs.SetString("friendcache", friends.toJson());
	}

	/// <summary>
	/// Expects a "values" list whose items carry "user" (an email) and "fbid". Each item whose fbid
	/// matches a Facebook friend creates or updates a friends entry keyed by that email.
	/// </summary>
	protected void GetIdFromFbIdResponse(Webrequest.RequestStatus s, string response, object jsonobject)
	{
		if(s == Webrequest.RequestStatus.RequestSucceeded)
		{
			Dictionary<string, object> dico = jsonobject as Dictionary<string, object>;
			if(dico.ContainsKey("values"))
			{
				List<object> values = dico["values"] as List<object>;
				foreach(object item in values)
				{
					Dictionary<string, object> dico2 = item as Dictionary<string, object>;
					if(dico2["user"] != null)
					{
						string userfbid = dico2["fbid"].ToString();
						string friendemail = dico2["user"].ToString();
		
						foreach(object friend in fbfriends)
						{
							Dictionary<string, object> fb_friend = friend as Dictionary<string, object>;
							string friendfbid = fb_friend["id"].ToString();
							if(friendfbid == userfbid)
							{
								// make sure the friend exists
								if(!friends.ContainsKey(friendemail))
									friends[friendemail] = new Dictionary<string, object>();
								
								// store the new friend
								Dictionary<string,object> newfriend = friends[friendemail] as Dictionary<string,object>;
								newfriend["fbid"] = userfbid;
								newfriend["name"] = fb_friend["name"].ToString();
								newfriend["email"] = friendemail;
								newfriend["installed"] = fb_friend.ContainsKey("installed")? true:false;
								break;
							}
						}
					}
				}
			}
		}
		if(friends.Count > 0)
			PlayerPrefs.SetString("friendcache", friends.toJson());
		// Reloads the profile and friend cache from storage once the merged cache has been
		// written.
		Load();
	}
	
	/// <summary>
	/// On success the received messages are replaced with the dictionary items of "messages", and
	/// the profile-loaded and profile-changed events fire. On failure Send is called instead. The
	/// loading screen is closed in both cases.
	/// </summary>
	protected void ProfileGetResponse(Webrequest.RequestStatus s, string response, object jsonobject)
	{
		if(s == Webrequest.RequestStatus.RequestSucceeded)
		{
			Dictionary<string, object> dico = jsonobject as Dictionary<string, object>;
			
			// Read messages
			if(dico.ContainsKey("messages"))
			{
				messagesreceived.Clear();
				List<object> msgs = dico["messages"] as List<object>;
				foreach(object item in msgs)
				{
					Dictionary<string, object> message = item as Dictionary<string, object>;
					if(message != null)
						messagesreceived.Add(message);
				}
				
				EventManager.Instance.ReceiveMessages();
			}
			else
			{
				ConsoleLog.Log("No messages found");
			}

			// signal profile was loaded
			EventManager.Instance.ProfileLoaded();
			EventManager.Instance.ProfileChanged();
		}
		else
		{
			Send();
		}
		// Close loading screen
		Main.Instance.Loadingscreen.Close();
	}

	/// <summary>
	/// With immediate set, ProfileSend runs at once. Otherwise the trigger is stopped and restarted
	/// with one second, so calls inside that second do not each schedule a separate send.
	/// </summary>
	public void Send(bool immediate = false)
	{
		sendprofiletrigger.Stop();
		if(immediate)
			ProfileSend();
		else
			sendprofiletrigger.Start(1.0f);
	}

	protected void ProfileSend()
	{
	}

	/// <summary>
	/// On failure the dialog's OK button calls Send again. Save runs whatever the outcome, so the
	/// local copy is always persisted.
	/// </summary>
	protected void ProfilePutResponse(Webrequest.RequestStatus s, string response, object jsonobject)
	{
		if(s == Webrequest.RequestStatus.RequestFailed)
		{
			ConsoleLog.Log("Profile Put Failed");
			Main.Instance.MessageBox.Show("stdmessagebox");
			Main.Instance.MessageBox.SetText("txt","Error: No response from server, retry?");
			Main.Instance.MessageBox.SetActionOnButton("btnok",Language.Get("Ok"), delegate() { Send(); Main.Instance.MessageBox.Close(); } );
			Main.Instance.MessageBox.SetActionOnButton("btncancel",Language.Get("Cancel"), delegate() { Main.Instance.MessageBox.Close(); } );
		}
		Save();
	}
	
	/// <summary>
	/// Reads user, email and fbid through their getters before clearing, so missing values are
	/// stored as their fallbacks, for example "localuser". Every other key is dropped, including
	/// userid, gcid and localgames.
	/// </summary>
	public void CreateDefaultProfile()
	{
		if(profile == null)
			profile = new Dictionary<string, object>();
		ConsoleLog.Log("CreateDefaultProfile");
		string oldusername = Username;
		string oldemail = Email;
		string oldfbid = Fbid;
		profile.Clear();
		profile["user"] = oldusername;
		profile["email"] = oldemail;
		profile["fbid"] = oldfbid;
	}

	public void Load()
	{
		ConsoleLog.Log(FileName);
		// Load profile from disk
		try
		{
			// The PlayerPrefs copy takes precedence. The file is read only when that pref is
			// empty, and only its first line, so the JSON must be stored on one line.
			string inputdata = PlayerPrefs.GetString("profile");
			if(string.IsNullOrEmpty(inputdata))
			{
				StreamReader reader = new StreamReader(FileName);
				inputdata = reader.ReadLine();
				reader.Close();
			}
			ConsoleLog.Log("Profile Load: "+inputdata);
			profile = MiniJsonExtensions.dictionaryFromJson(inputdata);
			// A null parse result is turned into an exception so the catch below replaces it with
			// the default profile.
			if(profile == null)
				throw new Exception("Error loading profile");
		}
		catch(Exception e)
		{
			ConsoleLog.Log(e.Message);
			CreateDefaultProfile();
		}
		// Load Friends Cache
		try
		{
			string inputdata = PlayerPrefs.GetString("friendcache");
			if(string.IsNullOrEmpty(inputdata))
			{
				StreamReader reader = new StreamReader(FriendCacheFileName);
				inputdata = reader.ReadLine();
				reader.Close();
			}
			ConsoleLog.Log("FriendCache : "+inputdata);
			// A failure here leaves friends as it was, and a null parse gives an empty dictionary.
			friends = MiniJsonExtensions.dictionaryFromJson(inputdata) ?? new Dictionary<string, object>();
		}
		catch(Exception)
		{
		}
	}

	public void Get()
	{
	}

	public void Save()
	{
		// Only the profile dictionary is saved here; the friend cache is written separately to its
		// own pref.
		string outputdata = profile.toJson();
		ConsoleLog.Log("Profile Save : "+outputdata);
		PlayerPrefs.SetString("profile", outputdata);
	}
	
	protected Action<string>			actionongcauth;
	protected bool						isauthenticated;
	
	/// <summary>
	/// When a Facebook or Game Center id is known, sends the identity to getuserid. On success it
	/// stores the returned userid and overwrites email, user, fbid and gcid from the server's
	/// "value" object, saves, then invokes the callback with the new id. Without either id the
	/// callback is not invoked; it is kept in actionongcauth.
	/// </summary>
	public void RequestUserId(Action<string> ongetuserid)
	{
		// if we have an fbid or a gamecenterid, we do a getuserid
		if(Fbid != string.Empty || GamecenterId != string.Empty)
		{
			Dictionary<string, object> dico = new Dictionary<string, object>();
			// These fields come from Main.Instance.Profile, not from this instance, so this only
			// matches when that shared profile is this one.
			dico["email"] = Main.Instance.Profile.Email;
			dico["user"] = Main.Instance.Profile.Username;
			dico["fbid"] = Main.Instance.Profile.Fbid;
			dico["gcid"] = Main.Instance.Profile.GamecenterId;
			Main.Instance.SendJsonRequest(
				"getuserid"
				,dico.toJson()
				,delegate(Webrequest.RequestStatus s, string response, object dico2) {
					if(s == Webrequest.RequestStatus.RequestSucceeded)
					{
						Dictionary<string, object> useridFromServer = dico2 as Dictionary<string, object>;
						
						// Store userid
						UserID = useridFromServer["userid"].ToString();
						
						Dictionary<string, object> serverprofile = useridFromServer["value"] as Dictionary<string, object>;
						Email = serverprofile["email"].ToString();
						Username = serverprofile["user"].ToString();
						Fbid = serverprofile["fbid"].ToString();
						GamecenterId = serverprofile["gcid"].ToString();
						Save();
						if(ongetuserid != null)
						{
							ongetuserid(UserID);
							ongetuserid = null;
						}
					}
					else
					{
						ConsoleLog.Log("ERROR: getuserid Failed!");
						Main.Instance.MessageBox.Show("simplemessage");
						Main.Instance.MessageBox.SetText("txt","Error connecting to server, Try again later");
						Main.Instance.MessageBox.SetActionOnButton("btnok","Ok", delegate(){Main.Instance.MessageBox.Close(); });
					}
				}
			);
		}
		else
		{
			actionongcauth = ongetuserid;
		}
	}
	/// <summary>
	/// Queues an envelope from this profile's Email to remotefriend; nothing is sent until
	/// SendMessages.
	/// </summary>
	public void AddMessage(string remotefriend, string msgtype, Dictionary<string, object> msg)
	{
		Dictionary<string,object> dico = new Dictionary<string, object>();
		dico["type"] = msgtype;
		dico["from"] = Email;
		dico["to"] = remotefriend;
		dico["value"] = msg;
		messagestosend.Add(dico);
	}
	public void SendMessages()
	{
		if(messagestosend.Count > 0)
		{
			Dictionary<string,object> dico = new Dictionary<string, object>();
			dico["values"] = messagestosend;
			Main.Instance.SendJsonRequest(
				"sendmessage"
				,(dico.toJson())
				,SendMessageResponse
			);
		}
		// Pending game deletions are flushed on every call, even when no messages are queued.
		SendGameToDelete();
	}
	/// <summary>
	/// Without a Facebook or Game Center id, fires ReceiveMessages at once so listeners do not wait
	/// for a request that is never made.
	/// </summary>
	public void GetMessages()
	{
		// Do not check for messages if user has no id
		if(Fbid == string.Empty && GamecenterId == string.Empty)
		{
			EventManager.Instance.ReceiveMessages();
			return;
		}
		
		Dictionary<string,object> dico = new Dictionary<string, object>();
		dico["user"] = Email;
		dico["fbid"] = Fbid;
		dico["gcid"] = GamecenterId;
		string helper = Email+"_"+GamecenterId+"_"+Fbid+"_HASH_SALT_MESSAGES";
		// The "h" field is the lowercased Webrequest.md5 digest of email, Game Center id and
		// Facebook id joined by underscores plus a fixed suffix; the three fields must stay in
		// this order.
		dico.Add("h",Webrequest.md5(helper).ToLower());
		Main.Instance.SendJsonRequest(
			"getmessages"
			,dico.toJson()
			,delegate(Webrequest.RequestStatus s, string response, object jsonobject)
			{
				if(s == Webrequest.RequestStatus.RequestSucceeded)
				{
					messagesreceived.Clear();
					Dictionary<string, object> dico2 = jsonobject as Dictionary<string, object>;
					List<object> msgs = dico2.GetFieldValue<List<object>>("messages") ?? new List<object>();
					foreach(object item in msgs)
					{
						Dictionary<string, object> message = item as Dictionary<string, object>;
						if(message != null)
							messagesreceived.Add(message);
					}
				}	
				// Fires on failure as well, in which case the previously received messages are
				// left unchanged.
				EventManager.Instance.ReceiveMessages();
			}
		);
	}
	
	protected void SendMessageResponse(Webrequest.RequestStatus s, string response, object jsonobject)
	{
		if(s == Webrequest.RequestStatus.RequestSucceeded)
		{
			messagestosend.Clear();
		}
	}
	
	public void AddMessageToDelete(object msgkey)
	{
		messagestodelete.Add(msgkey);
	}
	public void DeletePendingMessages()
	{
		if(messagestodelete.Count > 0)
		{
			Dictionary<string,object> dico = new Dictionary<string, object>();
			dico["values"] = messagestodelete;
			// Only the first queued key feeds the "h" digest, so the queue must be non-empty,
			// which the count check guarantees.
			string helper = Webrequest.md5(messagestodelete[0]+"_HASH_SALT_ERASE").ToLower();
			dico.Add("h",helper);
			Main.Instance.SendJsonRequest(
				"erasemessages"
				,dico.toJson()
				,DeleteMessageResponse
			);
		}
	}
	
	protected void DeleteMessageResponse(Webrequest.RequestStatus s, string response, object jsonobject)
	{
		if(s == Webrequest.RequestStatus.RequestSucceeded)
		{
			messagestodelete.Clear();
		}
	}

	/// <summary>
	/// Resolves a display name by the kind of id. A Facebook id is looked up in FbFriends, and fbid
	/// is set to it even when no friend matches, in which case the search falls through to the
	/// Friends lookup. A Game Center id returns the alias from GameCenterManager. Anything else is
	/// treated as a Friends key, and fbid is filled from that entry. Names pass through Clamp with
	/// 20 and "...". When nothing matches, pid itself is returned.
	/// </summary>
	public string GetFriendNameFromId(string pid, out string fbid)
	{
		fbid = string.Empty;
		if(pid.IsFbId())
		{
			fbid = pid;
			// Return Name from FbId
			foreach(object friend in Main.Instance.Profile.FbFriends)
			{
				Dictionary<string, object> fb_friend = friend as Dictionary<string, object>;
				string friendid = fb_friend["id"].ToString();
				if(friendid == pid)
				{
					return fb_friend["name"].ToString().Clamp(20,"...");
				}
			}
		}
		else if(pid.IsGCId())
		{
			return GameCenterManager.Instance.GetPlayerAlias(pid).Clamp(20,"...");
		}
		
		// pid == email
		if(Main.Instance.Profile.Friends.ContainsKey(pid))
		{
			Dictionary<string, object> frienddico = Main.Instance.Profile.Friends[pid] as Dictionary<string, object>;
			fbid = frienddico.GetFieldValue("fbid",string.Empty);
			return frienddico["name"].ToString().Clamp(20,"...");
		}
		return pid;
	}

	public void AddGameToDelete(string gameid)
	{
		gametodelete.Add(gameid);
	}

	protected List<string> gametodelete;

	/// <summary>
	/// Returns at once when nothing is queued, and then a is not invoked. Otherwise a runs only
	/// after a successful deletegame response, once the queue has been cleared.
	/// </summary>
	public void SendGameToDelete(Action a = null)
	{
		if(gametodelete.Count == 0)
			return;
		Dictionary<string,object> dico = new Dictionary<string, object>();
		dico["keys"] = gametodelete;
		string helper = Webrequest.md5(gametodelete[0]+"_HASH_SALT_DELETE").ToLower();
		dico.Add("h",helper);
		Main.Instance.SendJsonRequest(
			"deletegame"
			,dico.toJson()
			,delegate(Webrequest.RequestStatus s, string response, object jsonobject)
				{
					if(s == Webrequest.RequestStatus.RequestSucceeded)
					{
						gametodelete.Clear();
						if(a != null)
							a();
					}
				}
		);
	}
}
