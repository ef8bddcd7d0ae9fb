/*
 * A hidden object in the scene. It registers with HOGame on Awake, reports clicks as picks, and
 * takes raycasts only while its id is among the current slot ids.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HOItemView : MonoBehaviour {
	public string objectId;
	public int basePoints = 10000;

	private Image imgCache;

	private void Awake() {
		HOGame.RegisterItem(new HOItem(objectId, gameObject, basePoints), this);
		imgCache = GetComponent<Image>();
	}
	
	public void ClickHandler() {
		// A new HOItem is built on each click, and HOGame matches it against the slots by Equals.
		HOGame.ItemPicked(new HOItem(objectId, gameObject, basePoints));
	}

	public void SetInteractability(IEnumerable<string> activeObjectsIds) {
		imgCache.raycastTarget = activeObjectsIds.Contains(objectId);
	}
}
