// Stand-in for the standard-assets FPSCounter utility: m_CurrentFps is the engine stand-in's frame rate (1 / unscaled frame time).
namespace UnityStandardAssets.Utility
{
    public class FPSCounter : UnityEngine.MonoBehaviour
    {
        public int m_CurrentFps => (int)System.Math.Round(1f / UnityEngine.Time.unscaledDeltaTime);
    }
}
