/*
 * Describes a location with an id and energy cost, backed by PlayerPrefs keys
 * "location.<id>.points" and "location.<id>.locked". Points and the preview sprite load lazily and
 * are cached per instance, and stars and points-to-next-star are derived from points through
 * StarMapper using the current scenario's top location. A location counts as locked until Unlock
 * writes 0, because the locked read defaults to 1.
 */
using UnityEngine;

public class Location {
    readonly string _id;
    readonly int _energyReq;

    Sprite _previewCache;
    int _pointsCache;

    public Location(string id, int energyReq) {
        _id = id;
        _energyReq = energyReq;
        // -1 marks points as not yet read; any stored value fills the cache on first access.
        _pointsCache = -1;
        _previewCache = null;
    }

    #region properties
    public string id {
        get {
            return _id;
        }
    }

    public string name {
        get {
            return MIVEFEN.F260.i18n.LocalizedText.GetKey("location_name_" + _id);
        }
    }

    public int energyRequired {
        get {
            return _energyReq;
        }
    }

    public int points {
        get {
            if( _pointsCache < 0 ) {
                _pointsCache = PlayerPrefs.GetInt("location." + _id + ".points", 0);
            }
            return _pointsCache;
        }
    }

    public float stars {
        get {
            // Uses the current scenario's top location, not a grouping of this location.
            return StarMapper.map(points, ScenarioListManager.GetTopLocationFor(ScenarioListManager.getCurrentScenarioId()));
        }
    }

    public int pointsToNextStar {
        get {
            return StarMapper.pointsToStar(points, ScenarioListManager.GetTopLocationFor(ScenarioListManager.getCurrentScenarioId()));
        }
    }

    public bool isLocked {
        get {
            return PlayerPrefs.GetInt("location." + _id + ".locked", 1) == 1;
        }
    }

    public Sprite preview {
        get {
            // A missing sprite leaves the cache null, so the load is tried again on every access.
            if (_previewCache == null) {
                _previewCache = Resources.Load<Sprite>("Locations/preview/" + _id);
            }
            return _previewCache;
        }
    }

    #endregion

    public void Unlock() {
        PlayerPrefs.SetInt("location." + _id + ".locked", 0);
        PlayerPrefs.Save();
    }

    public void AddPoints(int amount) {
        // Loads the stored value before adding so it isn't replaced by -1 plus amount: stored 40
        // plus 15 saves 55.
        if( _pointsCache < 0 ) {
            _pointsCache = points;
        }
        _pointsCache += amount;
        PlayerPrefs.SetInt("location." + _id + ".points", _pointsCache );
        PlayerPrefs.Save();
    }

    public override string ToString() {
        return string.Format("[{0}: \"{1}\", energyReq:{2} points:{3}", id, name, energyRequired, points);
    }

}
