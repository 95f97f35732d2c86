using UnityEngine;
using RALVOTIX.UniversalVehicleCombat.Radar;

namespace RALVOTIX.UniversalVehicleCombat
{
    /// <summary>
    /// Interface for a vehicle subsystem that can use a target
    /// </summary>
    public interface ITargetUser
    {
        /// <summary>
        /// The target is supplied by the caller; this contract returns nothing about it.
        /// </summary>
        void SetTarget(Trackable target);
    }
}
