using Steamworks;
using Steamworks.Data;
using UnityEngine;

namespace BrileVo
{
    /// <summary>
    /// Steam stats and achievements of the signed-in user. Without a running Steam client every
    /// call does nothing.
    /// </summary>
    public class SteamAchievementsAndStats : MonoBehaviour
    {
        public bool IsLoaded;

        public void Load()
        {
            IsLoaded = SteamClient.IsValid && SteamUserStats.RequestCurrentStats();
        }

        public void SetStat(string name, int value)
        {
            if (SteamClient.IsValid)
            {
                SteamUserStats.SetStat(name, value);
            }
        }

        /// <summary>
        /// Marks the achievement only; StoreStats sends it together with the stats.
        /// </summary>
        public void TriggerAchievement(string name)
        {
            if (SteamClient.IsValid)
            {
                new Achievement(name).Trigger(false);
            }
        }

        public void StoreStats()
        {
            if (SteamClient.IsValid)
            {
                SteamUserStats.StoreStats();
            }
        }
    }
}
