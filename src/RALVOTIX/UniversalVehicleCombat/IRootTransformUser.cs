using UnityEngine;

namespace RALVOTIX.UniversalVehicleCombat
{
    // Interface for a subsystem that uses a root transform
    public interface IRootTransformUser
    {

        /// <summary>
        /// Write-only, so the owner pushes the root transform in and cannot read it back here.
        /// </summary>
        Transform RootTransform { set; }

    }
}
