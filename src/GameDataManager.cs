using System;
using UnityEngine;

/// <summary>
/// The player's data, kept in PlayerPrefs: coins, energy, settings and profile name. The coins
/// collected in the current run are kept apart until they are banked.
/// </summary>
public class GameDataManager : MonoBehaviour
{
    private static GameDataManager _Instance = null;

    public int MaxEnergy = 5;
    /// <summary>
    /// Seconds for one unit of energy to come back.
    /// </summary>
    public float EnergyRegainTime = 600f;
    public int LevelUpRewardCoins = 100;
    public int ReviveCoins = 100;

    private int _CollectedCoinCount = 0;

    public static GameDataManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (GameDataManager)FindObjectOfType(typeof(GameDataManager));
            }
            return _Instance;
        }
    }

    /* Coins */

    public int TotalCoins
    {
        get { return PlayerPrefs.GetInt("total_coins", 0); }
        set { PlayerPrefs.SetInt("total_coins", value); }
    }

    /// <summary>
    /// Coins collected in the current run.
    /// </summary>
    public int CollectedCoinCount
    {
        get { return _CollectedCoinCount; }
        set { _CollectedCoinCount = value; }
    }

    /// <summary>
    /// Adds the run's coins to the total and starts the count again.
    /// </summary>
    public void BankCollectedCoins()
    {
        TotalCoins += _CollectedCoinCount;
        _CollectedCoinCount = 0;
    }

    /* Settings */

    public bool IsMusicOn
    {
        get { return PlayerPrefs.GetInt("music_on", 1) == 1; }
        set { PlayerPrefs.SetInt("music_on", value ? 1 : 0); }
    }

    public bool IsSoundOn
    {
        get { return PlayerPrefs.GetInt("sound_on", 1) == 1; }
        set { PlayerPrefs.SetInt("sound_on", value ? 1 : 0); }
    }

    public bool IsTutorialOn
    {
        get { return PlayerPrefs.GetInt("tutorial_on", 1) == 1; }
        set { PlayerPrefs.SetInt("tutorial_on", value ? 1 : 0); }
    }

    /* Energy */

    /// <summary>
    /// When the wait for the next unit of energy began, in UTC ticks ("energy_regain_start").
    /// </summary>
    long RegainStartTicks
    {
        get { return long.Parse(PlayerPrefs.GetString("energy_regain_start", DateTime.UtcNow.Ticks.ToString())); }
        set { PlayerPrefs.SetString("energy_regain_start", value.ToString()); }
    }

    float SecondsSinceRegainStart
    {
        get { return (float)(DateTime.UtcNow.Ticks - RegainStartTicks) / TimeSpan.TicksPerSecond; }
    }

    /// <summary>
    /// Units of energy; while below MaxEnergy one unit comes back every EnergyRegainTime seconds.
    /// </summary>
    int Energy
    {
        get
        {
            int energy = PlayerPrefs.GetInt("energy", MaxEnergy);
            if (energy < MaxEnergy)
            {
                int regained = (int)(SecondsSinceRegainStart / EnergyRegainTime);
                if (regained > 0)
                {
                    energy = Mathf.Min(MaxEnergy, energy + regained);
                    PlayerPrefs.SetInt("energy", energy);
                    RegainStartTicks += (long)(regained * EnergyRegainTime * TimeSpan.TicksPerSecond);
                }
            }
            return energy;
        }
    }

    public bool HaveEnoughEnergy
    {
        get { return Energy >= 1; }
    }

    public float TotalEnergyRegainTime
    {
        get { return EnergyRegainTime; }
    }

    /// <summary>
    /// Seconds until the next unit comes back; 0 once there is energy for a run.
    /// </summary>
    public float EnergyRegainTimeLeft
    {
        get
        {
            if (HaveEnoughEnergy)
                return 0f;
            return EnergyRegainTime - SecondsSinceRegainStart;
        }
    }

    /// <summary>
    /// A run costs one unit; the regain time starts when the energy drops below full.
    /// </summary>
    public void SpendEnergyForRun()
    {
        int energy = Energy;
        if (energy >= MaxEnergy)
            RegainStartTicks = DateTime.UtcNow.Ticks;
        PlayerPrefs.SetInt("energy", energy - 1);
    }

    /* Level up */

    public int LevelUpReward()
    {
        return LevelUpRewardCoins;
    }

    public void NotifyLevelUpRewardAccepted()
    {
        TotalCoins += LevelUpReward();
    }

    /* Revive */

    public int CoinsToRevive
    {
        get { return ReviveCoins; }
    }

    public bool EnoughCoinsToRevive
    {
        get { return TotalCoins >= CoinsToRevive; }
    }

    public void HandleGameReviveByCoins()
    {
        TotalCoins -= CoinsToRevive;
    }

    /* Profile */

    public string PlayerProfileName
    {
        get { return PlayerPrefs.GetString("player_profile_name", "Player"); }
    }

    public void SetPlayerProfileName(string name)
    {
        PlayerPrefs.SetString("player_profile_name", name);
    }
}
