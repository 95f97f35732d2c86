// Stand-in for the Gaia/PWS water package: underwater effects and water system as plain holders of their values.
using UnityEngine;

namespace Gaia
{
    public class GaiaUnderwaterEffects : MonoBehaviour
    {
        public static GaiaUnderwaterEffects Instance { get; private set; }
        void Awake() { Instance = this; }
        public bool m_useCaustics, m_isUnderwater;
        /// <summary>
        /// This stub only stores the underwater flag and ignores updateAll, unlike Gaia, which also
        /// switches the underwater effects.
        /// </summary>
        public void SetupWaterSystems(bool underwater, bool updateAll) => m_isUnderwater = underwater;
    }

    public class WaterProfileValues
    {
        public float m_transparentDistance, m_underwaterFogDensity, m_constUnderwaterPostExposure, m_fadeStart, m_fadeNormalStrength, m_fadeDistance;
    }

    public class PWS_WaterSystem : MonoBehaviour
    {
        public static PWS_WaterSystem Instance { get; private set; }
        void Awake() { Instance = this; }
        public float m_refreshRate, SeaLevel;
        public WaterProfileValues m_waterProfileValues = new WaterProfileValues();
    }
}
