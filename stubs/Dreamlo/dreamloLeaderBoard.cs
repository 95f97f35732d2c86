// Stand-in for the web leaderboard client component: sends each score to the leaderboard service (LeaderboardService.cs)
// and waits for the answer, so a score is stored once AddScore returns.
using System;
using System.Net.Http;

public class dreamloLeaderBoard : UnityEngine.MonoBehaviour
{
    static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
    public string privateCode = "local-private", publicCode = "local-public";

    public void AddScore(string playerName, int totalScore, int difficulty, int rating, string shipName)
    {
        static string E(string s) => Uri.EscapeDataString(s ?? "");
        try { http.GetStringAsync(LeaderboardService.Url + E(privateCode) + "/add/" + E(playerName) + "/" + totalScore + "/" + rating + "/" + E(shipName) + "/" + difficulty).GetAwaiter().GetResult(); }
        catch (Exception e) { UnityEngine.Debug.LogWarning("Leaderboard: " + e.Message); }
    }
}
