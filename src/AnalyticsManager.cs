/*
 * Keeps one Google Analytics tracker alive across scene loads and starts its session when the
 * object wakes.
 */
using UnityEngine;

public class AnalyticsManager : MonoBehaviour {
	
	private static AnalyticsManager _instance;
	public static AnalyticsManager instance {
		get {
			return _instance;
		}
	}
	
	public GoogleAnalyticsV4 ga;
	void Awake() {
		DontDestroyOnLoad(gameObject);
		_instance = this;
		
		ga.StartSession();
	}
}
