/*
 * Fetches a URL with Unity's WWW in a coroutine, then logs any error and still calls the stored
 * callback with the response and the original URL and title that getURL kept in fields.
 */
using UnityEngine;
using System.Collections;

public class GetURL : MonoBehaviour {
	public delegate void GetUrlDelegate(WWW www, string url, string title);

	GetUrlDelegate d;
	
	public void getURL(string url, GetUrlDelegate getUrlDelegate, string originalUrl = "", string title = "") {
		
		WWW www = new WWW(url);
		this.url = originalUrl;
		this.title = title;
		d = getUrlDelegate;
		StartCoroutine(WaitForRequest(www));
	}
	
	private IEnumerator WaitForRequest(WWW www) {
		yield return www;
		
		// check for errors
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogError(www.error);
		}
		
		d(www, url, title);
	}

	private string url;
	private string title;
}
