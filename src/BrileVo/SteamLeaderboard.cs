using System;
using System.Threading.Tasks;
using Steamworks;
using Steamworks.Data;
using UnityEngine;

namespace BrileVo
{
    /// <summary>
    /// The two Steam boards: the story overall score and the arcade score. Each entry carries the
    /// details difficulty, rating, year, month, day and player count. Without a running Steam
    /// client nothing is sent and no entries are read.
    /// </summary>
    public class SteamLeaderboard : MonoBehaviour
    {
        public string BoardName = "Overall";
        public string BoardNameArcade = "Arcade";
        public int MaxEntries = 20;

        public Task SubmitScore(int score, int[] details)
        {
            return Submit(BoardName, score, details);
        }

        public Task SubmitScoreArcade(int score, int[] details)
        {
            return Submit(BoardNameArcade, score, details);
        }

        public Task<LeaderboardEntry[]> GetScores()
        {
            return Read(BoardName);
        }

        public Task<LeaderboardEntry[]> GetScoresArcade()
        {
            return Read(BoardNameArcade);
        }

        private async Task Submit(string boardName, int score, int[] details)
        {
            Leaderboard? board = await Find(boardName);
            if (board.HasValue)
            {
                // Keeps the user's best score on the board.
                await board.Value.SubmitScoreAsync(score, details);
            }
        }

        private async Task<LeaderboardEntry[]> Read(string boardName)
        {
            Leaderboard? board = await Find(boardName);
            return board.HasValue ? await board.Value.GetScoresAsync(MaxEntries) : null;
        }

        private static async Task<Leaderboard?> Find(string boardName)
        {
            if (!SteamClient.IsValid)
            {
                return null;
            }
            try
            {
                return await SteamUserStats.FindLeaderboardAsync(boardName);
            }
            catch (Exception e)
            {
                Debug.LogError("Steam leaderboard " + boardName + ": " + e.Message);
                return null;
            }
        }
    }
}
