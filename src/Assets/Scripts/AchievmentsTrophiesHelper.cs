/*
 * Compares player progress in Globals against achievement conditions and unlocks those that are
 * met. CheckUnlock has two modes. The in-game mode tests the hit-free combo and the asteroid
 * count, and does not save. The after-game mode tests base parts, quests and finished planets,
 * plus store and module counts when asked, then saves. Each unlock goes through UnlockAchievement,
 * which finds the matching Trophies entries by enum value. It reports each one to Steam, sets the
 * stored flag and saves, and shows an alert only on a first unlock. Both methods log exceptions
 * instead of throwing.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    public static class AchievmentsTrophiesHelper
    {
        /// <summary>
        /// Once set, these flags stop the in-game checks from unlocking their trophy again. Nothing
        /// in this class clears them, so they hold for the life of the static class.
        /// </summary>
        static bool gotTrophyWasNotHit = false;
        static bool gotTrophyShoot666 = false;

        /// <summary>
        /// UnlockAchievement matches these values against each Trophies entry's Achievment field.
        /// The index into PlayerTrophy is the entry's list position, not the enum value.
        /// </summary>
        public enum Achievments
        {
            RepairAllBaseParts,
            EnhanceAllBaseParts,
            HasWings,
            Armed,
            FiveModules,
            Quests10Day3Week,
            WasNotHit50,
            Finish10,
            Ready4LiftOff,
            Shoot666,
            ArcadeSurvivor,
            HeavyMetal,
            Cluster42Explorer,
            Evaded,
            TwoWith2,
            UseAllOneWay
        }


        /// <summary>
        /// onlyCheckInGame selects the in-game checks and skips the final save. fromStore adds the
        /// wings and weapon checks, and fromModules adds the module count check; both apply only to
        /// after-game calls.
        /// </summary>
        public static void CheckUnlock(bool onlyCheckInGame = false, bool fromStore = false, bool fromModules = false)
        {
            try
            {
                // If PlayerLock is still null after loading, every check is skipped. An after-game
                // call still saves in that case.
                if (Globals.PlayerBinary.PlayerLock == null)
                    Globals.LoadPlayerBinary();

                if (Globals.PlayerBinary.PlayerLock != null)
                {
                    // The body runs once for each PlayerLock entry from index 100 on. With 100 or
                    // fewer entries, no condition is checked at all.
                    for (int i = 100; i < Globals.PlayerBinary.PlayerLock?.Length; i++)
                    {
                        bool unlocked = Globals.PlayerBinary.PlayerLock[i] <= 0;
                        // In Game Checks 
                        if (onlyCheckInGame)
                        {
                            if (Globals.Players[0].MaxComboPlayerWasNotHit >= 50 && !gotTrophyWasNotHit)
                            {
                                gotTrophyWasNotHit = true;
                                UnlockAchievement(Achievments.WasNotHit50);
                            }
                            // Counts the first player alone, or both players together when Player2
                            // is set. For example, 400 plus 266 reaches 666 even though neither
                            // player does alone.
                            if ((Globals.Players[0].AsteroidsDestroyed >= 666 || (Globals.Player2 != null && Globals.Players[0].AsteroidsDestroyed + Globals.Players[1].AsteroidsDestroyed >= 666)) && !gotTrophyShoot666)
                            {
                                gotTrophyShoot666 = true;
                                UnlockAchievement(Achievments.Shoot666);
                            }
                        }
                        // After game checks
                        else
                        {
                            for (int j = 0; j < Globals.Players.Count; j++)
                            {
                                // EnhanceAllBaseParts needs LevelLandplat, LevelEnhanceparts and
                                // LevelWeapons all at 2 or more. RepairAllBaseParts below needs
                                // them at 1 or more, so levels of 1, 1, 1 unlock only the repair
                                // trophy.
                                if (Globals.Players[j].LevelLandplat > 1 && Globals.Players[j].LevelEnhanceparts > 1 &&
                                    Globals.Players[j].LevelLandplat > 1 && Globals.Players[j].LevelWeapons > 1)
                                {
                                    UnlockAchievement(Achievments.EnhanceAllBaseParts);
                                }

                                if (Globals.Players[j].LevelLandplat > 0 && Globals.Players[j].LevelEnhanceparts > 0 &&
                                    Globals.Players[j].LevelLandplat > 0 && Globals.Players[j].LevelWeapons > 0)
                                {
                                    UnlockAchievement(Achievments.RepairAllBaseParts);
                                }

                                // The quest and planet checks read Players[0] whatever j is. They
                                // require at least 10 daily and 3 weekly quests, and at least 10
                                // finished planets.
                                if (Globals.Players[0].QuestsDaySolved > 9 && Globals.Players[0].QuestsWeekSolved > 2)
                                {
                                    UnlockAchievement(Achievments.Quests10Day3Week);
                                }

                                if (Globals.Players[0].Planets.Where(x => x.HasFinished).Count() >= 10)
                                {
                                    UnlockAchievement(Achievments.Finish10);
                                }

                                // From Store (Wings, Wepons) OR from Modules
                                if (fromStore)
                                {
                                    //Wings
                                    if (PlayerCreator.instance.ContainsWings(0) ||
                                        (Globals.Players.Count > 1 && PlayerCreator.instance.ContainsWings(1)))
                                    {
                                        UnlockAchievement(Achievments.HasWings);
                                    }

                                    // A slot counts when its value is above 0, for the first ship
                                    // of each player. Counts are not added across players, so one
                                    // player needs five, for example a front slot plus four wing
                                    // slots.
                                    int numWeaponsPlayer1 = 0;
                                    int numWeaponsPlayer2 = 0;
                                    if (Globals.Players[0].SpaceShips[0].WeaponFrontSlot > 0)
                                        numWeaponsPlayer1++;
                                    foreach (var item in Globals.Players[0].SpaceShips[0].WeaponWingSlots)
                                        if (item > 0)
                                            numWeaponsPlayer1++;

                                    if (Globals.Players.Count > 1)
                                    {
                                        if (Globals.Players[1].SpaceShips[0].WeaponFrontSlot > 0)
                                            numWeaponsPlayer2++;
                                        foreach (var item in Globals.Players[1].SpaceShips[0].WeaponWingSlots)
                                            if (item > 0)
                                                numWeaponsPlayer2++;
                                    }
                                    //Weapon
                                    if (numWeaponsPlayer1 >= 5 || numWeaponsPlayer2 >= 5)
                                    {
                                        UnlockAchievement(Achievments.Armed);
                                    }
                                }

                                if (fromModules)
                                {
                                    // Same rule as the weapons: modules above 0 count, and a
                                    // single player must own five.
                                    int countPlayer1 = 0;
                                    int countPlayer2 = 0;
                                    foreach (var item in Globals.Players[0].Modules)
                                    {
                                        if (item > 0)
                                            countPlayer1++;
                                    }
                                    if (Globals.Players.Count > 1)
                                    {
                                        foreach (var item in Globals.Players[1].Modules)
                                        {
                                            if (item > 0)
                                                countPlayer2++;
                                        }
                                    }
                                    //Enough modules
                                    if (countPlayer1 >= 5 || countPlayer2 >= 5)
                                    {
                                        UnlockAchievement(Achievments.FiveModules);
                                    }
                                }
                            }
                        }
                    }
                }

                // After-game calls save once more here. UnlockAchievement has already saved after
                // each trophy it set.
                if (!onlyCheckInGame)
                    Globals.SaveBinary();
            }
            catch (Exception ex)
            {
                // Unlocks made before an exception keep their stored flags; later checks in the
                // same call are skipped.
                Debug.LogError("Error in Checkunlock: " + $"{ex}");
            }
        }

        /// <summary>
        /// Scans the whole Trophies list, so every entry whose Achievment equals trophy is
        /// processed. The Steam calls run even when the trophy was already unlocked locally.
        /// </summary>
        internal static void UnlockAchievement(Achievments trophy)
        {
            try
            {
                int foundTrophie = -1;
                bool wasAlreadyUnlocked = false;
                for (int i = 0; i < AchievmentsTrophies.Instance.Trophies.Count(); i++)
                {
                    if (AchievmentsTrophies.Instance.Trophies[i].Achievment == trophy)
                    {
                        // Reads the stored flag before it is overwritten below. Together with
                        // foundTrophie, this keeps the alert to the first unlock.
                        wasAlreadyUnlocked = Globals.PlayerBinary.PlayerTrophy[i];
                        // Fire SteamStat
                        if (!string.IsNullOrEmpty(AchievmentsTrophies.Instance.Trophies[i].SteamName))
                        {
                            // Sets the stat named by SteamName to Int32.MaxValue, triggers the
                            // achievement of the same name and stores the stats. An entry with an
                            // empty SteamName skips all three calls.
                            Globals.TrophiesPanel.GetComponent<BrileVo.SteamAchievementsAndStats>().SetStat(AchievmentsTrophies.Instance.Trophies[i].SteamName, Int32.MaxValue);
                            Globals.TrophiesPanel.GetComponent<BrileVo.SteamAchievementsAndStats>().TriggerAchievement(AchievmentsTrophies.Instance.Trophies[i].SteamName);
                            Globals.TrophiesPanel.GetComponent<BrileVo.SteamAchievementsAndStats>().StoreStats();
                        }

                        if (!Globals.PlayerBinary.PlayerTrophy[i])
                        {
                            foundTrophie = i;
                        }

                        Globals.PlayerBinary.PlayerTrophy[i] = true;
                        Globals.SaveBinary();
                    }
                }

                if (foundTrophie > -1 && !wasAlreadyUnlocked)
                {
                    // The alert gets the trophy's list index, not its enum value.
                    GameManager.Instance.ShowAlertPanel(foundTrophie);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error sending achievement\n" + $"{ex}");
            }
        }

    }
}
