/*
 * Holds the Image that a leaderboard row uses for its avatar.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrileVo
{
    public class LeaderboardUIRow : MonoBehaviour
    {
        public Image Avatar;
    }
}
