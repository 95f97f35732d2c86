using UnityEngine;
using UnityEngine.UI;
using TMPro;
using RALVOTIX.UniversalVehicleCombat;

namespace RALVOTIX.UniversalVehicleCombat
{
    /// <summary>
    /// Can be used to set a subsystem as an engine, weapon or health subsystem
    /// </summary>
    public enum PoweredSubsystemType
    {
        /// <summary>
        /// Values follow declaration order, Engines 0 through Health 2, so keep new members at the
        /// end.
        /// </summary>
        Engines,
        Weapons,
        Health
    }

    /// <summary>
    /// Contains options for the power configuration of a subsystem
    /// </summary>
    public enum SubsystemPowerConfiguration
    {
        Collective,
        Independent,
        Unpowered
    }

    /// <summary>
    /// Contains options for the type of rotation following to use
    /// </summary>
    public enum TransformRotationFollowType
    {
        FullRotation,
        HorizontalOnly,
        VerticalOnly,
        LookDirectionOnly
    }

    // Options for what type of value a linkable variable is.
    public enum LinkableVariableType
    {
        /// <summary>
        /// Several members share one line but still number in order, Object 0 through Vector3 5.
        /// </summary>
        Object, Bool, Int, Float, String, Vector3
    }

    // Modes for switching target proximity
    public enum TargetProximityTriggerMode 
    {
        OnTargetInRange, OnDistanceIncrease
    }

    /// <summary>
    /// Members take implicit values from zero in declaration order, and Unity serializes enum
    /// fields by that value, so reordering or inserting members changes what saved settings mean.
    /// </summary>
    public enum TurretMode
    {
        Independent,
        Manual,
        Auto
    }
    /// <summary>
    /// Stopped is 0, so it is the default of an unset field of this type.
    /// </summary>
    public enum VehicleBehaviourState
    {
        Stopped,
        Started
    }
}
