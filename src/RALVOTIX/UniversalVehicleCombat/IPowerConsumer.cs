using UnityEngine;

namespace RALVOTIX.UniversalVehicleCombat
{
    /// <summary>
    /// Interface for a vehicle subsystem that can use power
    /// </summary>
    public interface IPowerConsumer
    {
        /// <summary>
        /// Write-only: implementers receive the power object and cannot be asked for it through
        /// this interface.
        /// </summary>
        Power Power { set; }
    }

}
