/*
 * Sends the player's email and finished-scenario progress to a remote HTTP API and stores the user
 * ID the server returns in Settings.userId. Both email paths share a ten-second throttle and one
 * static callback slot, which each TrySaveEmail call overwrites. TrySaveProgress needs a user ID,
 * so without one it first runs the email flow and retries itself from that callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using MIVEFEN.F260.i18n;

public class APIClient {
	
	private const string LOG_TAG = "[API] ";
	
	public const string baseURL = "http://api.detective-app.example";
	
	public const string serverDateURI = "/server";
	public const string saveEmailURI = "/save-email";
	public const string changeEmailURI = "/change-email";
	public const string saveProgressURI = "/achievement";
	public const string getUnlockedURI = "/achievement/{0}";
	
	private struct UserId
	{
		public int id;
	}
	
	private const string CACHE_KEY = "835092a4b39d2cc540e32d56861f5c2c15a556e4";
	
	private static System.Action emailFlowCallback;

	/// <summary>
	/// Starts far in the past so the first email call always passes the throttle: int.MinValue + 10
	/// is far below any realtimeSinceStartup.
	/// </summary>
	private static float _lastSentEmail = int.MinValue;
	
	private static List<int> newCache = new List<int>();
	private static int cachedResultsCount = 0;
	
	public static void TrySaveEmail(string oldEmail, string newEmail, System.Action callback = null)
	{
		emailFlowCallback = callback;
		if (Settings.userId == -1 || string.IsNullOrEmpty(oldEmail)) {
			SaveEmail(newEmail);
		} else {
			ChangeEmail(oldEmail, newEmail);
		}
	}
	
	private static void ChangeEmail (string oldEmail, string newEmail)
	{
		// A call within ten seconds of the last send returns without a request and without running
		// the callback.
		if (_lastSentEmail + 10 > Time.realtimeSinceStartup) {
			return;
		}
		_lastSentEmail = Time.realtimeSinceStartup;

		// An unchanged email skips the request and runs the callback at once, though the throttle
		// timestamp is already updated.
		if (oldEmail.Equals (newEmail)) {
			if (emailFlowCallback != null) {
				emailFlowCallback ();
			}
		} else {
			SimpleWWWClient.POST (baseURL + changeEmailURI, 
				"userId=" + Settings.userId + 		
				"&oldEmail=" + WWW.EscapeURL (oldEmail) + 	
				"&newEmail=" + WWW.EscapeURL (newEmail),
				HandleSaveEmailResponse);
		}
	}
	
	private static void SaveEmail(string email)
	{
		if (_lastSentEmail + 10 > Time.realtimeSinceStartup) {
			return;
		}
		_lastSentEmail = Time.realtimeSinceStartup;

		SimpleWWWClient.POST(baseURL + saveEmailURI, 
			"email=" + WWW.EscapeURL(email) +
			"&language=" + Settings.language, 
			HandleSaveEmailResponse);
	}
	
	private static void HandleSaveEmailResponse(string response)
	{
		Debug.Log(LOG_TAG + "save email response: " + response);
		// A body with no '{' is taken as carrying no ID: userId keeps its old value, and the
		// callback below still runs.
		if (response.IndexOf('{') < 0) {
			Debug.LogWarning("Something went wrong, server didn't return user ID");
		} else {
			Settings.userId = JsonUtility.FromJson<UserId>(response).id;
		}
		if (emailFlowCallback != null) {
			emailFlowCallback();
		}
	}
	
	public static void TrySaveProgress(int justCompletedId)
	{
		Debug.Log(LOG_TAG + "Trying to save progress at scenario " + justCompletedId);
		if (Settings.userId == -1) {
			Debug.Log(LOG_TAG + "userId not set, sending email first");
			// If the ID is still -1 when this retry runs, it enters the email flow again, but the
			// throttle stops that second send and its callback.
			TrySaveEmail(null, Settings.email, () => { TrySaveProgress(justCompletedId);});
		} else {
			SaveProgress(justCompletedId, b => { CheckedResultHandler(b, justCompletedId);});
		}
	}
	
	private static void CheckedResultHandler(bool success, int id)
	{
		if (!success) {
			newCache.Add(id);
		}
		
		cachedResultsCount--;
	}
	
	public static void SaveProgress(int scenarioId, System.Action<bool> cb)
	{
		SimpleWWWClient.POST(baseURL + saveProgressURI, 
			"userId="+Settings.userId+"&number="+scenarioId, 
			((WWW r) => { HandleSaveProgressResponse(r, cb); }));
	}
	
	/// <summary>
	/// Gets the raw WWW, so unlike the email path it sees failures and reports them as cb(false); a
	/// null cb is allowed.
	/// </summary>
	private static void HandleSaveProgressResponse(WWW response, System.Action<bool> cb)
	{
		if (!string.IsNullOrEmpty(response.error)) {
			Debug.LogWarning("WWW error while sending progress: " + response.error);
			if (cb != null) {
				cb(false);
			}
		} else {
			Debug.Log(LOG_TAG + "sending succeeded: " + response.text);
			if (cb != null) {
				cb(true);
			}
		}
	}
}
