// Stand-in for the MK Glow camera effect package: holds the quality set on it.
namespace MK.Glow
{
    public enum Quality { Disabled, Low, Medium, High }
}

namespace MK.Glow.Legacy
{
    public class MKGlow : UnityEngine.MonoBehaviour { public Quality quality = Quality.High; }
}
