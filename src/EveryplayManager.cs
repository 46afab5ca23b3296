/*
 * Logs each ad-campaign callback and records whether campaigns are ready. ShowVideo keeps the
 * completion callback only when campaigns are available. The video-completed handler runs the
 * stored callback whether or not the video was skipped.
 */
using UnityEngine;
using System;

public class EveryplayManager : MonoBehaviour {
		
	private static EveryplayManager m_instance = null;
	public static EveryplayManager Instance
	{
		get { return m_instance;}
	}
	
	private System.Action _callback;
	void Awake() {
	}
	private bool _campaignsAvailable = false;
	
	public void ApplifierImpactCampaignsAvailable() {
		Debug.Log("IMPACT: CAMPAIGNS READY!");
		_campaignsAvailable = true;
	}
	
	public void ApplifierImpactCampaignsFetchFailed() {
		Debug.Log("IMPACT: CAMPAIGNS FETCH FAILED!");
	}
	
	public void ApplifierImpactOpen() {
		Debug.Log("IMPACT: OPEN!");
	}
	
	public void ApplifierImpactClose() {
		Debug.Log("IMPACT: CLOSE!");
	}
	
	public void ApplifierImpactVideoCompleted(string rewardItemKey, bool skipped) {
		Debug.Log("IMPACT: VIDEO COMPLETE : " + rewardItemKey + " - " + skipped);
		if(_callback != null)
			_callback();
	}
	
	public void ApplifierImpactVideoStarted() {
		Debug.Log("IMPACT: VIDEO STARTED!");
	}
	
	public void ShowVideo(System.Action cb)
	{
		Debug.Log("ShowVideo " + _campaignsAvailable);
	    
	    if(_campaignsAvailable)
	    {
			_callback = cb;
		}
	}
	public void ShowVideo2()
	{
		Debug.Log("ShowVideo2 " + _campaignsAvailable);
	    
	    if(_campaignsAvailable)
	    {
		}
	}
}
