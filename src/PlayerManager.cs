/*
 * Declares serializable data holders for a player's saved state and ship layout, all nested in a
 * MonoBehaviour. PlayerData gathers resources, lifetime, per-run, daily and weekly counters, ship
 * stats, owned parts, ship layouts, upgrades and flags. SpaceShip describes the part and
 * weapon-slot setup of one ship, and Upgrade pairs a part ID with a level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PlayerManager has no members of its own. Other code reaches these types as
/// PlayerManager.PlayerData, PlayerManager.SpaceShip and so on.
/// </summary>
public class PlayerManager : MonoBehaviour
{
    [Serializable]
    public class SpaceShip
    {
        /// <summary>
        /// PresentationTargetRandomizer clears this list on the first player's first ship and
        /// leaves it holding the single part 0.
        /// </summary>
        public List<int> PartsActive;
        public int WeaponFrontSlot;
        public List<int> WeaponWingSlots;
        public List<int> WeaponWingRotation;
        public List<int> WeaponBodySlots;
        public string ShipName;
    }

    /// <summary>
    /// Male is the first member, so it is 0 and is the Gender of any PlayerData whose Gender is
    /// never assigned.
    /// </summary>
    public enum GenderData
    {
        Male,
        Female
    }

    [Serializable]
    public class Upgrade
    {
        public int PartID;
        public int Level;
    }

    [Serializable]
    public class PlayerData
    {
        public bool SideScroller;
        public int Metal;
        public int Plasma;
        public int Titanium;
        public int Admantium;
        public int Iridium;

        /// <summary>
        /// These lifetime totals are separate fields from the current Metal to Iridium amounts
        /// above, and nothing in this class ties the two sets together.
        /// </summary>
        public int OverallMetal;
        public int OverallPlasma;
        public int OverallTitanium;
        public int OverallAdmantium;
        public int OverallIridium;

        /// <summary>
        /// Daily counters (Day*) and weekly counters (Week*) are plain ints stored beside their
        /// lifetime counterparts, with no reset logic in this class.
        /// </summary>
        public int QuestsWeekSolved;
        public int QuestsDaySolved;

        public bool IsDead;

        public bool RandomGameplay;

        public bool AscIIRetro;

        /// <summary>
        /// Several stats come in pairs, such as EnemiesDestroyed and TempEnemiesDestroyed. Each
        /// member of a pair is an independent field.
        /// </summary>
        public int OverallScore;
        public float DamageTaken;
        public float TempDamageTaken;
        public int EnemiesDestroyed;
        public int TempEnemiesDestroyed;
        public int AsteroidsDestroyed;
        public int InsectoidsDestroyed;
        public int BugsDestroyed;
        public int PiratesDestroyed;

        public int DayAsteroidsDestroyed;
        public int DayInsectoidsDestroyed;
        public int DayBugsDestroyed;
        public int DayPiratesDestroyed;
        public int DaySealifeDestroyed;
        public int DayBossesDestroyed;
        public int DayCollectedEnergyItems;
        public int DayPassedAsteroids;
        public int DayPassedEnemyMines;

        public int WeekAsteroidsDestroyed;
        public int WeekBossDestroyed1;
        public int WeekBossDestroyed2;
        public int WeekBossDestroyed3;
        public int WeekCollectedMetal;
        public int WeekBoughtShipparts;

        public int TempAsteroidsDestroyed;

        public int BossDestroyed;
        public int TempBossDestroyed;
        public int StructDestroyed;
        public int TempStructDestroyed;

        public int PilotIndex;
        public int InputIndex;

        public int TemporaryKeys;
        public bool TempSecretPrototype;

        /// <summary>
        /// The Temporary* resource amounts are separate from the Metal, Titanium and other amounts
        /// above.
        /// </summary>
        public int TemporaryCrapMetal;
        public int TemporaryGoodMetal;
        public int TemporaryGreatMetal;
        public int TemporaryTitanium;
        public int TemporaryIridium;
        public int TemporaryAdmantium;
        public int TemporaryPlasma;
        public int TemporaryBigPlasma;

        public int MaxComboBullets;
        public int MaxComboDestroy;
        public int MaxComboPlayerWasNotHit;

        public int MaxDayComboBullets;
        public int MaxDayComboDestroy;
        public int MaxDayComboPlayerWasNotHit;

        public int Index;
        public int BasicsIndex;
        public int PartIndex;
        public string PilotName;
        public string InitShipName;
        public GenderData Gender;
        public int CurrentScore;
        public float MaxArmor;
        public float Armor;
        public float MaxEnergy;
        public float Energy;
        public float MaxSpeed;
        public float Speed;
        public float MaxEndurance;
        public float Endurance;
        public float EnduranceTime;
        public float Rating;
        /// <summary>
        /// PlayerInfoUpdate adds the time since PlayStartTime or LastSaveTime to this stored value
        /// to draw the running clock.
        /// </summary>
        public TimeSpan PlayTime;
        public List<string> Ranks;
        public List<Upgrade> Upgrades;
        /// <summary>
        /// Color is a bare float array whose length is not fixed here.
        /// </summary>
        public float[] Color;
        public int Collisions;
        public float CurrentSpeed;
        public TimeSpan CurrentTime;
        public List<int> PartsOwned;
        public List<SpaceShip> SpaceShips;
        public List<int> Modules;
        /// <summary>
        /// Planets reuses the Globals.PlanetData type.
        /// </summary>
        public List<Globals.PlanetData> Planets;

        public int NumberOfPurchases;

        public string ColliderInfo;
        public float ItemSuckDistance;
        public bool LevelSuccessful;
        /// <summary>
        /// PlayerInfoUpdate.Refresh hides the F2 or F3 extra-weapon icon while the matching value
        /// is below 1.
        /// </summary>
        public int ActionOne;
        public int ActionTwo;
        public bool CancelMalfunction;
        /// <summary>
        /// The internal fields from here on are not public, unlike most of the class, so code
        /// outside the assembly cannot reach them.
        /// </summary>
        internal float MovementPercentage;
        internal float LifeEnergyPercentage;
        internal float ShootSpeedPercentage;
        internal int LevelLandplat;
        internal int LevelHangar;
        internal int LevelEnhanceparts;
        internal int LevelWeapons;
        internal int SaveGameSlot;
        public bool DayDone1;
        /// <summary>
        /// Each DayDone flag has its own DateTime, which defaults to DateTime.MinValue until it is
        /// assigned.
        /// </summary>
        public DateTime DayDone1Date;
        public bool DayDone2;
        public DateTime DayDone2Date;
        public bool WeekDone;
        public int WeekIndexDone;

        /// <summary>
        /// Initialized starts false for any newly constructed PlayerData.
        /// </summary>
        public bool Initialized;
        internal int PilotGimmickIndex;
        internal int BuildRocketParts;
        internal bool UsedOneWay1;
        internal bool UsedOneWay2;
        internal bool UsedOneWay3;
        internal bool UsedOneWay4;
    }

    [Serializable]
    public class PlayerDataRef
    {
        /// <summary>
        /// PlayerDataRef holds only a normal and a loud audio clip, and no player statistics.
        /// </summary>
        public AudioClip SFXName;
        public AudioClip SFXNameLoud;
    }
}
