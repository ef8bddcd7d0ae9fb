/*
 * Tracks regenerating energy as one stored moment, the fill time, when the pool is full again; one
 * point returns for each 600 seconds before it. Energy is worked out on every read from how far
 * the fill time lies ahead of DateTimeHelper.GetUtc, against a cap from EnergyMapper for the
 * floored Player.level. TryUseEnergy pushes the fill time later and Refill moves it into the past,
 * and each write is saved to PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class EnergyController : MonoBehaviour
{
    private const int ENERGY_POINT_FILL_TIME_s = 600;
    private const string ENERGY_FILL_KEY = "energy_fill_time";

    /// <summary>
    /// Moments when each spent point returns, latest first; only TryUseEnergy fills the list and
    /// Update uses it up to raise change events.
    /// </summary>
    private List<DateTime> energyUpTimes = new List<DateTime>();
    public event Action<int> onEnergyChanged;

    private DateTime _energyFillTime = DateTime.MinValue;
    private DateTime energyFillTime
    {
        get
        {
            // MinValue means not loaded yet; with no saved key it stays MinValue, which is before
            // now, so the pool reads as full.
            if (_energyFillTime == DateTime.MinValue)
            {
                if (PlayerPrefs.HasKey(ENERGY_FILL_KEY + "_H"))
                {
                    LongDivider div = default(LongDivider);
                    div.dIntH = PlayerPrefs.GetInt(ENERGY_FILL_KEY + "_H");
                    div.dIntL = PlayerPrefs.GetInt(ENERGY_FILL_KEY + "_L");
                    // The saved 64-bit binary form is rebuilt from two int prefs joined through
                    // LongDivider, because PlayerPrefs stores ints rather than longs.
                    _energyFillTime = DateTime.FromBinary(div.dLong);
                }
            }

            return _energyFillTime;
        }
        set
        {
            _energyFillTime = value;
            SaveFillTime();
        }
    }

    public int maxEnergy { get { return EnergyMapper.map(Mathf.FloorToInt(Player.level)); } } 

    public int energy
    {
        get
        {
            Debug.Log(energyFillTime);
            if (energyFillTime < DateTimeHelper.GetUtc())
            {
                return maxEnergy;
            }

            // Each started 600-second block still ahead counts as one missing point: 650 seconds
            // ahead gives ceil(1.08) = 2, so a cap of 10 reads 8.
            var missing = Mathf.CeilToInt((float)((energyFillTime - DateTimeHelper.GetUtc()).TotalSeconds / ENERGY_POINT_FILL_TIME_s));
            Debug.Log("max energy: " + maxEnergy + "; missing:" + missing + " fill time: " + energyFillTime + "; utcnow: " + DateTimeHelper.GetUtc());
            return maxEnergy - missing;
        }
    }

    public TimeSpan GetTimeToFill()
    {
        if (energyFillTime < DateTimeHelper.GetUtc())
        {
            return TimeSpan.Zero;
        }

        if (energy > 0)
        {
            return TimeSpan.Zero;
        }

        // Only reached at zero energy: with a cap of 10 and 6000 seconds left, 6000 - 9 * 600 =
        // 600 seconds remain until the first point returns.
        return (energyFillTime - DateTimeHelper.GetUtc()).Subtract(TimeSpan.FromSeconds((maxEnergy - 1) * ENERGY_POINT_FILL_TIME_s));
    }

    public void Refill()
    {
        Debug.Log("refill");
        energyUpTimes.Clear();
        // One second in the past makes the getter report the cap at once.
        energyFillTime = DateTimeHelper.GetUtc().AddSeconds(-1f);
        if (onEnergyChanged != null)
        {
            onEnergyChanged(energy);
        }
    }

    public bool TryUseEnergy(int amount)
    {
        if (energy < amount)
        {
            return false;
        }

        DateTime baseTime;

        // Spending from a full pool counts from now; otherwise the cost is added onto the fill
        // time that is still pending.
        if (energyFillTime < DateTimeHelper.GetUtc())
        {
            baseTime = DateTimeHelper.GetUtc();
        }
        else
        {
            baseTime = energyFillTime;
        }

        var newFillTime = baseTime.AddSeconds(ENERGY_POINT_FILL_TIME_s * amount);
        energyUpTimes.Clear();
        // Example: a full pool and amount 3 give a fill time of now+1800 and entries now+1800,
        // now+1200 and now+600.
        for (var t = newFillTime; t > DateTimeHelper.GetUtc(); t = t.AddSeconds(-ENERGY_POINT_FILL_TIME_s))
        {
            energyUpTimes.Add(t);
        }

        energyFillTime = newFillTime;

        if (onEnergyChanged != null)
        {
            onEnergyChanged(energy);
        }

        return true;
    }

    public void Update()
    {
        var indexToRemove = -1;
        // Entries that have passed are removed at most one per frame, each with its own event, so
        // several elapsed points announce over several frames.
        for (var i = 0; i < energyUpTimes.Count; i++)
        {
            if (DateTimeHelper.GetUtc() > energyUpTimes[i])
            {
                indexToRemove = i;
                if (onEnergyChanged != null)
                {
                    onEnergyChanged(energy);
                }
                break;
            }
        }

        if (indexToRemove >= 0)
        {
            energyUpTimes.RemoveAt(indexToRemove);
        }
    }

    void SaveFillTime()
    {
        LongDivider div = default(LongDivider);
        div.dLong = energyFillTime.ToBinary();
        PlayerPrefs.SetInt(ENERGY_FILL_KEY + "_H", div.dIntH);
        PlayerPrefs.SetInt(ENERGY_FILL_KEY + "_L", div.dIntL);
        PlayerPrefs.Save();
    }
}
