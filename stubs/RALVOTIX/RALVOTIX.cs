// Stand-in for the vehicle-combat package's Power and Trackable types (its enums and interfaces are in src/RALVOTIX).
namespace RALVOTIX.UniversalVehicleCombat
{
    public class Power : UnityEngine.MonoBehaviour { }
}

namespace RALVOTIX.UniversalVehicleCombat.Radar
{
    public class Trackable : UnityEngine.MonoBehaviour { }
}
