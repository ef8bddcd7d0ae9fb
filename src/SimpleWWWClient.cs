/*
 * Runs GET and POST requests as coroutines started through PersistentAnchor and hands the outcome
 * to a callback. The string overloads pass the response text only on success and send failures to
 * onError. The WWW overload hands over the raw WWW in every case and never raises onError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public static class SimpleWWWClient {
	
	private const string LOG_TAG = "[API WWWClient]";
	
	public static Action<WWW> onError;
	
	public static void GET(string url, System.Action<string> callback)
	{
		Debug.Log(LOG_TAG + "GET " + url);
		PersistentAnchor.StartCoroutineOnAnchor(DoGet(url, callback));
	}
	
	public static void POST(string url, string data, System.Action<string> callback)
	{
		Debug.Log(LOG_TAG + "POST " + url + "\n" + data);
		PersistentAnchor.StartCoroutineOnAnchor(DoPost(url, data, callback));
	}

	public static void POST(string url, string data, System.Action<WWW> callback)
	{
		Debug.Log(LOG_TAG + "POST " + url + "\n" + data);
		PersistentAnchor.StartCoroutineOnAnchor(DoPost(url, data, callback));
	}
	
	private static IEnumerator DoGet(string url, System.Action<string> callback)
	{
		WWW www = new WWW(url);
		yield return www;
		// On error the callback is never invoked. Callers of the string overloads learn of the
		// failure through onError.
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("WWW error when calling " + url + ": " + www.error);
			HandleError(www);
		} else {
			callback(www.text);
		}
	}
	
	private static IEnumerator DoPost(string url, string data, System.Action<string> callback)
	{
		// Sending a body makes WWW issue a POST; the body is the UTF-8 bytes of the form string
		// the caller built.
		WWW www = new WWW(url, Encoding.UTF8.GetBytes(data));
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("WWW error when calling " + url + " with data: " + data + ": " + www.error);
			HandleError(www);
		} else {
			callback(www.text);
		}
	}
	
	private static IEnumerator DoPost(string url, string data, System.Action<WWW> callback)
	{
		WWW www = new WWW(url, Encoding.UTF8.GetBytes(data));
		yield return www;
		Debug.Log(LOG_TAG + "got result");
		// Unlike the string paths, a null callback is allowed here, and errors are left for the
		// callback to inspect.
		if (callback != null) {
			callback(www);
		}
	}
	
	private static void HandleError(WWW www)
	{
		Debug.LogWarning("WWW error: " + www.error);
		if (onError != null) {
			onError(www);
		}
	}
}
