// Stand-in for the CarterGames audio manager package: records the last clip asked for, plays no audio.
using System.Collections;

namespace CarterGames.Assets.AudioManager
{
    public class AudioManager : UnityEngine.MonoBehaviour
    {
        public string lastPlayed;
        public Hashtable lastParams;
        public void Play(string request, Hashtable args = null) { lastPlayed = request; lastParams = args; }
    }
}
