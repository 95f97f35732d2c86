using UnityEngine;
using UnityEngine.UI;

namespace RALVOTIX.UniversalVehicleCombat.Radar
{
    /// <summary>
    /// Enum for target box mode
    /// </summary>
    public enum TargetBoxOffScreenMode
    {
        /// <summary>
        /// ClampedToBorder is 0 and is the default of an unset field.
        /// </summary>
        ClampedToBorder,
        CenterRadial
    }

    /// <summary>
    /// Contains possible lock states
    /// </summary>
    public enum LockState
    {
        /// <summary>
        /// NoLock is 0 and so the default, letting an unset state read as no lock.
        /// </summary>
        NoLock,
        Locking,
        Locked
    }

}
