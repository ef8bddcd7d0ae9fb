/*
 * Runs one hidden-object round as static state shared with the views. Setup stores hints and the
 * required item list, each HOItemView registers through RegisterItem, and StartGame fills four
 * slots, starts the combo timers and marks the game running. ItemPicked scores matches and refills
 * slots from the remaining pool until only the last four items are left. It ends the game once
 * every slot is empty. EndGame hands the result to the results popup, which later calls
 * ContinueAfterGame, or calls it directly when no game view exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MIVEFEN.F260.Utils;

public static class HOGame {
	private const float comboRequiredTime = 3f;
	public const int maxComboLevel = 5;
	private const float COMBO_TIMEOUT = 0.1f;
	private const string COMBO_TIMER_ID = "ho_combo_timer";
	private const string FULL_COMBO_ID = "ho_full_combo_timer";
	private const float FULL_COMBO_TIMEOUT = 15;
	private const int ITEM_SLOTS = 4;
	
	private static HOItem[] itemSlots = new HOItem[ITEM_SLOTS];
	private static string _location_id;
	private static float _gameStartTime;
	private static bool _running;
	private static bool _started;
	private static HashSet<HOItem> remainingItems = new HashSet<HOItem>();
	private static HashSet<HOItem> foundItems = new HashSet<HOItem>();
	private static HashSet<HOItemView> allViews = new HashSet<HOItemView>();
	private static float currentComboLevel = 0f;
	private static int _hintAmount;
	/// <summary>
	/// A copy of the required ids taken in Setup, so it still lists all of them after StartGame has
	/// emptied requiredItems.
	/// </summary>
	private static string[] requiredItemIds;
	private static int totalPoints;
	
	private static int itemsToFind;
	private static List<String> requiredItems = null;
	public static bool full_combo_trigger = false;
	private static Timer timer;

	public static event Action<HOResult> gameEndEvent;
	public static event Action<HOResult> addPointsEvent;

	public static float gameStartTime { get { return _gameStartTime; } }

	/// <summary>
	/// Free hints from Setup plus bonus_hint items in the player inventory.
	/// </summary>
	public static int hintAmount {
		get {
			return _hintAmount + Player.inventory.Get("bonus_hint");
		}
	}

	public static bool started { get { return _started; } }
	public static bool running { get { return _running; } }
	
	/// <summary>
	/// The first second is free, then 500 per second, floored: 60 s gives 29500, and 1 s or less
	/// gives 0.
	/// </summary>
	public static int TimePenalty(float time) {
		return Mathf.FloorToInt(Mathf.Max(0, time * 500 - 500));
	}
	
	/// <summary>
	/// Both timers are removed so DropComboLevel and FullComboEnd cannot fire after the game ends;
	/// the views are forgotten with the scene that holds them.
	/// </summary>
	private static void EndGame() {
		_running = false;
		timer.Remove(FULL_COMBO_ID);
		timer.Remove(COMBO_TIMER_ID);
		full_combo_trigger = false;
		
		remainingItems.Clear();
		foundItems.Clear();
		allViews.Clear();
		float duration = Time.time - gameStartTime;
		var result = new HOResult(totalPoints, TimePenalty(duration), duration, requiredItemIds);
		ScenarioController.GameFinished(_location_id);
		// With a view, the results popup is shown first and ContinueAfterGame waits for its final
		// click; addPointsEvent fires after ShowResult has already read the starting star values.
		if (HOGameView.instance != null) {
			HOGameView.instance.GameOver(result, _location_id);
			if (addPointsEvent != null) {
				addPointsEvent(result);
			}
		} else {
			if (addPointsEvent != null) {
				addPointsEvent(result);
			}
			ContinueAfterGame ();	
		}
	}
	
	public static void ContinueAfterGame () {
		// Duration is measured again here, so a call from the popup includes time spent on the
		// results screen; the ids array is empty, unlike the result sent to the popup.
		float duration = Time.time - gameStartTime;
		if (gameEndEvent != null) {
			gameEndEvent(new HOResult(totalPoints, TimePenalty(duration), duration, new string[]{}));
		}
		Debug.Log ("HOGame.EndGame: " + totalPoints);
	}
	
	public static void RegisterItem(HOItem item, HOItemView view) {
		// Registering an item that is already in the remaining pool throws.
		if(remainingItems.Contains(item)) { 
			throw new Exception(item+" already found, cannot add it again!");
		}
		remainingItems.Add(item);
		allViews.Add(view);
	}
	
	private static void CheckGameOver() {
		for(int i=0; i<itemSlots.Length; i++) {
			if(!itemSlots[i].Equals(HOItem.NoItem)) {
				return;
			}
		}
		EndGame ();
	}
	
	public static void ItemPicked(HOItem item) {
		bool found = false;
		if (!running) {
			return;
		}
		Achievements.TryAdvance(Achievement.Type.FoundItems, 1);

		for (int i=0; i<itemSlots.Length; i++) {
			if(item.Equals(itemSlots[i])) {
				found = true;
				foundItems.Add(item);
				AudioManager.instance.PlayHOFound();
				// CheckCombo runs before scoring, so the first pick from level 0 already counts at
				// level 1: basePoints 10000 × (1 + 1) = 20000.
				CheckCombo();
				var loc = LocationList.locations[_location_id];
				// Nothing is awarded once the location already has its maximum stars.
				var itemPoints = loc.stars == StarMapper.getMaxStarsFor(_location_id) ? 0 : item.basePoints * (Mathf.FloorToInt(currentComboLevel) + 1);
				Debug.Log(itemPoints + " @ " + currentComboLevel);
				totalPoints += itemPoints;
				if (HOGameView.instance != null) {
					// The copy carries the awarded points in basePoints, which the view shows as
					// floating text.
					HOGameView.instance.PickUpItem(new HOItem(item.id, item.gameObject, itemPoints), totalPoints);
					HOGameView.instance.UpdateObjects(itemsToFind - foundItems.Count, itemsToFind);
				}
				// With itemsToFind 10, finds 1–6 refill the slot and finds 7–10 empty it, so the
				// game ends on the tenth find.
				if (foundItems.Count <= itemsToFind - ITEM_SLOTS) {
					itemSlots[i] = remainingItems.TakeRandom();	
				} else {
					itemSlots[i] = HOItem.NoItem;
					CheckGameOver();
				}
				if (HOGameView.instance != null) {
					HOGameView.instance.UpdateFindableList(itemSlots);
					foreach(HOItemView v in allViews) {
						v.SetInteractability(itemSlots.Select(it => it.id));
					}
				}
			}
		}
		// A click on a registered object that is not in any slot counts as a background miss.
		if (!found && HOGameView.instance != null) {
				HOGameView.instance.BackgroundClick();
		}
	}
	
	public static void Hint() { 
		if (hintAmount <= 0) {
			return;
		}
		// Free hints are spent before inventory hints; if the inventory refuses, no hint is shown.
		if (_hintAmount > 0) {
			_hintAmount--;
		} else if (!Player.inventory.TryUse("bonus_hint", 1)) {
			return;
		}
		if (HOHintButton.instance != null) {
			// The second argument is true when only inventory hints remain.
			HOHintButton.instance.UpdateHints(hintAmount, hintAmount > 0 && _hintAmount == 0);
		}
		AudioManager.instance.PlayHint();
		HOItem ritem;
		// Draws random slots until it gets one whose item has a GameObject.
		do {
			int itemSlot = UnityEngine.Random.Range(0, itemSlots.Length);
			ritem = itemSlots[itemSlot];
		} while(ritem.gameObject == null);
		if (HOGameView.instance != null) {
			HOGameView.instance.ShowHint(ritem);
		}
	}

	/// <summary>
	/// During a full combo the level stays pinned at maxComboLevel; otherwise each find adds one
	/// level.
	/// </summary>
	private static void CheckCombo() {
		if (full_combo_trigger) { 
			currentComboLevel = maxComboLevel;
			if (HOGameView.instance != null) {
				HOGameView.instance.ChangeComboLevel (currentComboLevel);
			}
		} else {
			timer.Reset (COMBO_TIMER_ID);
			currentComboLevel += 1;
			if (HOGameView.instance != null) {
				HOGameView.instance.ChangeComboLevel (currentComboLevel);
			}
		}
	}

	private static void DropComboLevel() {
		// Runs every COMBO_TIMEOUT (0.1 s) and removes 1/30 of a level, so one level drains in
		// comboRequiredTime, 3 s.
		const float STEP = 1f / (comboRequiredTime * 10f);
		if (currentComboLevel > 0) {
			currentComboLevel -= STEP;
			if (HOGameView.instance != null) {
				HOGameView.instance.ChangeComboLevel (currentComboLevel);
			}
		}
	}
	
	/// <summary>
	/// Resets score, combo and flags for a new round; requiredItemList is kept by reference and
	/// consumed by StartGame.
	/// </summary>
	public static void Setup(int hints, List<string> requiredItemList, int itemsAmount) {
		_gameStartTime = 0;
		_running = false;
		_started = false;
		currentComboLevel = 0;
		totalPoints = 0;
		_hintAmount = hints;
		itemsToFind = itemsAmount;
		requiredItems = requiredItemList;
		requiredItemIds = requiredItemList.ToArray();
		if (HOHintButton.instance != null) {
			HOHintButton.instance.UpdateHints(hintAmount, hintAmount > 0 && _hintAmount == 0);
		}
	}

	public static void StartGame(string levelId) {
		_location_id = levelId;
		currentComboLevel = 0;
		for(int i=0; i<itemSlots.Length; i++) {
			if (requiredItems.Count > 0) {
				// Each slot prefers the first still-needed required id among the registered items;
				// when none matches, FirstOrDefault yields default(HOItem) and a random item is
				// taken instead.
				var requiredItem = remainingItems.Where(it => it.id.Equals(requiredItems[0])).FirstOrDefault();
				if (requiredItem.Equals (default(HOItem))) {
					itemSlots [i] = remainingItems.TakeRandom ();
				} else {
					itemSlots [i] = requiredItem;
					// This removes from the same list that was passed to Setup.
					requiredItems.RemoveAt (0);
					remainingItems.Remove (itemSlots [i]);
				}
			} else {
				itemSlots [i] = remainingItems.TakeRandom ();
			}
		}
		_gameStartTime = Time.time;
		timer = Timer.Get();
		// A full combo holds the maximum level for FULL_COMBO_TIMEOUT (15 s), and its view update
		// is deferred by 0.05 s; FullComboEnd then switches to the decaying timer.
		if (full_combo_trigger) { 
			currentComboLevel = maxComboLevel;
			PersistentAnchor.InvokeOnAnchor(() => {
				HOGameView.instance.ChangeComboLevel (currentComboLevel);
			}, 0.05f);
			timer.Schedule (FULL_COMBO_ID, FULL_COMBO_TIMEOUT, FullComboEnd);
		} else {
			timer.ScheduleRepeating(COMBO_TIMER_ID, COMBO_TIMEOUT, DropComboLevel);
		}
		if (HOGameView.instance != null) {
			HOGameView.instance.UpdateFindableList(itemSlots);
			foreach(HOItemView v in allViews) {
				v.SetInteractability(itemSlots.Select(it => it.id));
			}
			HOGameView.instance.Reset();
			HOGameView.instance.UpdateObjects(itemsToFind, itemsToFind);
		}
		// These flags are set last, so ItemPicked ignores picks until the slots and timers are
		// ready.
		_started = true;
		_running = true;
	}
	
	private static void FullComboEnd() {
		full_combo_trigger = false;
		timer.ScheduleRepeating(COMBO_TIMER_ID, COMBO_TIMEOUT, DropComboLevel);
	}

	/// <summary>
	/// Only clears running; while paused, ItemPicked ignores picks and the view clock stops
	/// redrawing.
	/// </summary>
	public static void Pause() {
		_running = false;
	}

	public static void Resume() {
		_running = true;
	}
}
