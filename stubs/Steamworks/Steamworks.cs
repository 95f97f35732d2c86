// Stand-in for the Facepunch Steamworks library, as with no Steam client running: nothing is valid,
// stats calls do nothing and return false, leaderboards are not found and hold no entries.
using System.Threading.Tasks;
using Steamworks.Data;

namespace Steamworks
{
    public static class SteamClient
    {
        public static bool IsValid => false;
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() => false;
        public static bool StoreStats() => false;
        public static bool SetStat(string name, int value) => false;
        public static Task<Leaderboard?> FindLeaderboardAsync(string name) => Task.FromResult<Leaderboard?>(null);
    }

    public struct Friend
    {
        public string Name;
    }
}

namespace Steamworks.Data
{
    public struct Color { public byte r, g, b, a; }

    public struct Image
    {
        public uint Width, Height;
        public byte[] Data;
        public Color GetPixel(int x, int y)
        {
            int i = (y * (int)Width + x) * 4;
            return new Color { r = Data[i], g = Data[i + 1], b = Data[i + 2], a = Data[i + 3] };
        }
    }

    public struct Achievement
    {
        public Achievement(string name) { Identifier = name; }
        public string Identifier { get; }
        /// <summary>
        /// Does nothing and gives false here; Facepunch sets the achievement through Steam and,
        /// when apply is true and that succeeded, stores the stats.
        /// </summary>
        public bool Trigger(bool apply = true) => false;
        public Task<Image?> GetIconAsync() => Task.FromResult<Image?>(null);
    }

    public struct LeaderboardEntry
    {
        public Friend User;
        public int GlobalRank, Score;
        public int[] Details;
    }

    public struct Leaderboard
    {
        public Task SubmitScoreAsync(int score, int[] details = null) => Task.CompletedTask;
        public Task<LeaderboardEntry[]> GetScoresAsync(int count, int offset = 1) => Task.FromResult<LeaderboardEntry[]>(null);
    }
}
