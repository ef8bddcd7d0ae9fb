/*
 * Map button for one scenario. Each frame it matches its collider, lock icon, target indicator and
 * completed mark to whether the map is zoomed. A click opens the play message box or the
 * already-cleared notice. Lock and target state are read once in Start.
 */
using System.Collections;
using UnityEngine;

public class ScenarioSelectButton : MonoBehaviour, IClickable
{
	public string id;
	public GameObject lockObject;
	public GameObject targetIndicator;
	public Renderer completedMark;
	public PlayMessageBox playMessageBox;

	private bool isLocked;
	private bool isTarget;

	private Renderer _rendererCache;
	public Renderer rendererCache
	{
		get
		{
			if (_rendererCache == null)
			{
				_rendererCache = GetComponent<Renderer>();
			}
			return _rendererCache;
		}
	}

	private Collider _colliderCache;

	private IEnumerator Start()
	{
		_colliderCache = GetComponent<Collider>();

		// MenuMapController.instance is first used after this one-frame wait; Update relies on
		// _colliderCache set above.
		yield return null;

		MenuMapController.instance.RegisterButton(this);
		// Uses isLocked before SetLocked below runs, so the icon shows the default unlocked state
		// until Update corrects it on a later frame.
		lockObject.SetActive(isLocked && MenuMapController.instance.isZoomed);
		// With an empty id the button stays unlocked and is never the target.
		if (!string.IsNullOrEmpty(id))
		{
			SetLocked(ScenarioListManager.isLocked(id));
			isTarget = ScenarioController.IsCurrentScenario(id);
		}
	}

	void Update()
	{
		// The collider is enabled only while zoomed, so the button can be clicked only then.
		if (!_colliderCache.enabled && MenuMapController.instance.isZoomed)
		{
			_colliderCache.enabled = true;
		}
		else if (_colliderCache.enabled && !MenuMapController.instance.isZoomed)
		{
			_colliderCache.enabled = false;
		}

		if (lockObject.activeSelf && !MenuMapController.instance.isZoomed)
		{
			lockObject.SetActive(false);
		}
		else if (!lockObject.activeSelf && isLocked && MenuMapController.instance.isZoomed)
		{
			lockObject.SetActive(true);
		}

		if (MenuMapController.instance.isZoomed && isTarget && !targetIndicator.activeSelf)
		{
			SetTarget(true);
		}
		else if (!MenuMapController.instance.isZoomed && targetIndicator.activeSelf)
		{
			SetTarget(false);
		}

		if (completedMark == null)
			return;

		// The completed mark shows for every unlocked, non-target button while zoomed, and Click
		// treats such a button as already cleared.
		if (MenuMapController.instance.isZoomed && !isLocked && !isTarget)
		{
			completedMark.enabled = true;
		}
		else
		{
			completedMark.enabled = false;
		}
	}

	public void SetLocked(bool locked)
	{
		isLocked = locked;
	}

	/// <summary>
	/// Only sets the lock icon and indicator; the isTarget field set in Start is not changed.
	/// </summary>
	public void SetTarget(bool isTarget)
	{
		lockObject.SetActive(isLocked && MenuMapController.instance.isZoomed);
		targetIndicator.SetActive(isTarget);
	}

	public void Click()
	{
		if (!MenuMapController.instance.isZoomed)
		{
			return;
		}

		if (completedMark != null && completedMark.enabled)
		{
			MenuMapController.instance.alreadyClearedButton.SetActive(true);
		}
		else if (MenuMapController.instance.isZoomed && MenuMapController.instance.inputEnabled)
		{
			// Hides this button's renderer before the message box opens with the scenario name and
			// lock state.
			rendererCache.enabled = false;
			playMessageBox.Setup(ScenarioController.GetScenarioName(id), isLocked);
			playMessageBox.Show();
		}
	}

	public void ShowLocations()
	{
		// Scenario play is disabled when this button is not the target.
		ScenarioController.scenarioDisabled = !isTarget;
		MenuMapController.instance.ShowLocation(ScenarioListManager.GetLocations(id));
	}
}
