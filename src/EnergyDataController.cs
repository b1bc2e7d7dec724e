/*
 * Keeps the player's energy, its cap and a regeneration clock as static state saved to
 * ObscuredPrefs, so every caller shares one set of values across scenes and sessions. Energy and
 * the clock are read from prefs the first time they are used and cached, with -1 or 0 meaning "not
 * loaded yet". One point regenerates per 300 seconds of real time counted from lastFreeEnergyTime,
 * and CalculateFreeEnergy credits whole elapsed intervals. Setting energy or maxEnergy raises
 * energyChanged.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class EnergyDataController
{
    private const int _maxEnergy = 10;
    /// <summary>
    /// Time.time of the last CalculateFreeEnergy run, used to limit it to one run per second.
    /// </summary>
    private static float lastFreeEnergyCalculateTime = 0;
    private const float energyRenewTime = 300f;
    private static double _lastFreeEnergyTime = 0;
    private static ObscuredInt _energy = -1;
    private static ObscuredInt _oldEnergy = -1;

    public static event energyChangedDelegate energyChanged;

    public static int maxEnergy
    {
        get
        {
            return ObscuredPrefs.GetInt("maxEnergy", _maxEnergy);
        }
        set
        {
            ObscuredPrefs.SetInt("maxEnergy", value);
            if (energyChanged != null)
                energyChanged();
        }
    }

    public static int energy
    {
        get
        {
            // -1 means not loaded. A saved value above the current cap is clamped in memory only,
            // and the prefs keep the larger number until energy is next set.
            if (_energy < 0)
            {
                _energy = ObscuredPrefs.GetInt("energyCount", maxEnergy);
                if (_energy > maxEnergy)
                {
                    _energy = maxEnergy;
                }
            }
            return _energy;
        }
        set
        {
            // The setter does no clamping; AddEnergy and UseEnergy keep the value between 0 and
            // maxEnergy.
            _energy = value;
            ObscuredPrefs.SetInt("energyCount", _energy);
            if (energyChanged != null)
                energyChanged();
        }
    }

    public static int oldEnergy
    {
        get
        {
            if (_oldEnergy < 0)
            {
                _oldEnergy = ObscuredPrefs.GetInt("oldEnergy", maxEnergy);
            }
            return _oldEnergy;
        }
        set
        {
            _oldEnergy = value;
            ObscuredPrefs.SetInt("oldEnergy", _oldEnergy);
        }
    }

    public static System.TimeSpan nextFreeEnergyTimeSpan
    {
        get
        {
            double nextFreeEnergyTime = lastFreeEnergyTime + energyRenewTime;
            // Negative when the next point is already due but has not been credited yet.
            double deltaTime = nextFreeEnergyTime - Utilities.currentTimeStampDouble;
            return System.TimeSpan.FromSeconds(deltaTime);
        }
    }

    public static double lastFreeEnergyTime
    {
        get
        {
            // 0 also means "not loaded". On a first run with nothing saved, the clock starts now
            // and that time is saved.
            if (_lastFreeEnergyTime == 0)
            {
                _lastFreeEnergyTime = ObscuredPrefs.GetDouble("lastFreeEnergyTimeDouble", 0);
                if (_lastFreeEnergyTime == 0)
                {
                    _lastFreeEnergyTime = Utilities.currentTimeStampDouble;
                    ObscuredPrefs.SetDouble("lastFreeEnergyTimeDouble", _lastFreeEnergyTime);
                }
            }
            return _lastFreeEnergyTime;
        }
        set
        {
            _lastFreeEnergyTime = value;
            ObscuredPrefs.SetDouble("lastFreeEnergyTimeDouble", _lastFreeEnergyTime);
        }
    }

    public static void AddEnergy(int value)
    {
        energy += value;
        if (energy > maxEnergy)
        {
            energy = maxEnergy;
        }
        lastFreeEnergyTime = Utilities.currentTimeStampDouble;
    }

    public static int FillEnergy()
    {
        energy = maxEnergy;
        lastFreeEnergyTime = Utilities.currentTimeStampDouble;
        return energy;
    }

    public static void UseEnergy(int value)
    {
        // No regeneration runs while energy is full, so spending from full restarts the clock now
        // and time spent full is not credited.
        if (energy >= maxEnergy)
        {
            lastFreeEnergyTime = Utilities.currentTimeStampDouble;
        }
        energy -= value;
        if (energy < 0)
        {
            energy = 0;
        }
    }

    public static void CalculateFreeEnergy()
    {
        // Runs only below the cap, and a call less than a second after the last run does nothing.
        if (energy < maxEnergy && Time.time - lastFreeEnergyCalculateTime >= 1f)
        {
            lastFreeEnergyCalculateTime = Time.time;
            var elapsed = Utilities.currentTimeStampDouble - lastFreeEnergyTime;
            if (elapsed > 0)
            {
                var fillCount = (int)((float)elapsed / energyRenewTime);
                if (fillCount > 0)
                {
                    AddEnergy(fillCount);
                    // AddEnergy set the clock to now, so this moves it back by the leftover part
                    // of an interval. With 700 s elapsed, 2 points are added and the clock becomes
                    // now - 100, so the next point comes 200 s later.
                    lastFreeEnergyTime = Utilities.currentTimeStampDouble - elapsed % energyRenewTime;
                }
            }
        }
    }

    public delegate void energyChangedDelegate();
}
