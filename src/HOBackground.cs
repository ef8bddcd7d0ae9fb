/*
 * Handles misses on the hidden-object background. It plays the miss sound and places an error
 * marker where the tap landed for errorImageVisibilityTime seconds. A second miss while that
 * marker is still visible opens the don't-panic popup instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class HOBackground : MonoBehaviour {
	public Camera HOCamera;
	public Transform errorImage;
	public HODontPanicView dontPanicView;
	public float errorImageVisibilityTime = 0.5f;
	
	public void BackgroundClick() {
		AudioManager.instance.PlayHOMissed();
		if (errorImage.gameObject.activeSelf) {
			dontPanicView.Show();
		} else {
			errorImage.gameObject.SetActive (true);
			Vector2 localPoint;
			// Converts the pointer position into this rect's local space through HOCamera, so the
			// marker appears under the tap.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, Input.mousePosition, HOCamera, out localPoint);
			errorImage.localPosition = localPoint;
			StartCoroutine (DisableErrorImage ());
		}
	}
	
	private System.Collections.IEnumerator DisableErrorImage() {
		yield return new WaitForSeconds (errorImageVisibilityTime);
		errorImage.gameObject.SetActive (false);
	}
}
