/*
 * Declares the serialized data that describes a level: flight movement types, enemy placement
 * patterns, timed enemy waves and items, and per-level settings such as music, time of day, fog,
 * weather and key drops. It has no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.InputSystem;
using Enviro;

public class LevelManager : MonoBehaviour 
{
    /// <summary>
    /// Unity stores enum fields by integer value, so reordering members changes what saved assets
    /// refer to.
    /// </summary>
    public enum FlightPatternTypes
    {
        StraightDown,
        StraightDownThenDiagonal,
        SinCosDown,
        SinDown,
        CosDown,
        Stand,
        StandMoveSideways,
        FlyCircle,
        RandomPosition,
        FlyV,
        Swarm1UpDownCircles,
        Swarm2CircleLines,
        TreasureShip,
        TreasureGuard,
        SpecialPosition
    }

    public enum Patterns
    {
        LineHorizontal,
        DoubleLineHorizontal,
        VForm,
        LeftRightSide,
        LeftMiddleRight,
        Linear,
        LineVerticalLeft,
        LineVerticalRight,
        Swarm
    }
    [System.Serializable]
    public struct FlightPattern
    {
        public FlightPatternTypes FlightPatternType;
        public float FromLiftTime;
    }

    [System.Serializable]
    public class EnemyWave
    {
        public float StartTime;
        public List<int> Enemies;
        public float TimeBetween;
        public Patterns Pattern;
        public FlightPattern[] FlightPatterns;
        public float XVersatz;
    }

    [System.Serializable]
    public class ItemInLevel
    {
        public float AppearTime;
        public float PosX;
        public GameObject Item;
    }

    [System.Serializable]
    public class LevelData
    {
        public bool ShowOverview = true;
        public string Hint;
        public int EndSeconds;
        public AudioClip LevelMusic;
        public int HourOfDayTime;
        public List<EnemyWave> EnemyWaves;
        /// <summary>
        /// ItemDropManager compares each entry with a destroyed enemy's bornIndex; the entry's
        /// position in this list picks secret key 1 to 4.
        /// </summary>
        public List<int> SecretKeyEnemyIndex;
        public List<ItemInLevel> Items;
        public byte WarpTunnel = 0;
        public int SpecialKeyEnemyBornIndex;
        public GameObject StartCutScene;
        public bool StartedCutScene = false;
        public int CutSceneHourOfDayTime = 0;
        public float FogDensity = 0.5f;
        public float FogDensity2 = 0.5f;
        public EnviroWeatherType Weather;
    }
}
