/*
 * Keeps the local high-score tables in the saved player data and drives the results, colour,
 * credits, trophy and leaderboard panels. When the tables are missing they are seeded as 42
 * boards, and AddLocalHighScore keeps each board sorted best first and trims it back to 20 rows.
 * At the end of a mission, FillStaticsString scales and records the scores, then FillScoreInfo
 * reads the player's places back out of those same tables. Online boards are fetched into the
 * shared highScores text, which FillScoreOnline and FillLeaderBoards parse or wait for. The
 * confirmation dialogs are coroutines that poll a spawned message box every frame until it holds
 * an answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Seeds the tables only when they are null or empty, so boards that already hold saved scores
    /// are never overwritten.
    /// </summary>
    private void CheckOrAddHighscoreTables()
    {
        // A non-empty outer list is taken as complete; its board count is not checked here.
        if (Globals.PlayerBinary.LevelHighScores == null || Globals.PlayerBinary.LevelHighScores.Count == 0)
        {
            // The 40 is only the starting capacity; the loop below still adds 42 boards.
            Globals.PlayerBinary.LevelHighScores = new List<List<Globals.LevelHighScore>>(40);
            // Each board is added before its seed rows are written, so the index passed to
            // AddLocalHighScore already exists.
            for (int i = 0; i < 42; i++)
            {
                Globals.PlayerBinary.LevelHighScores.Add(new List<Globals.LevelHighScore>(20));
                // Boards 0 and 1 get fixed seed scores; every other board's seeds grow with its
                // index.
                if (i == 0)
                {
                    AddLocalHighScore(0, "Magic Storm", 5000, 1, 666, "Stormbreaker", false);
                    AddLocalHighScore(0, "Magic Storm", 2500, 1, 555, "Stormbreaker", false);
                    AddLocalHighScore(0, "Magic Storm", 1000, 1, 444, "Stormbreaker", false);
                }
                else if (i == 1)
                {
                    AddLocalHighScore(1, "Magic Storm", 2500, 1, 666, "Stormbreaker", false);
                    AddLocalHighScore(1, "Magic Storm", 1000, 1, 555, "Stormbreaker", false);
                    AddLocalHighScore(1, "Magic Storm", 500, 1, 444, "Stormbreaker", false);

                }
                else
                {
                    // Worked example: at i = 2 the seeds are 550, 400 and 250; at i = 41 they are
                    // 6400, 4300 and 2200. The three calls go in descending order, so each row
                    // lands after the one before it.
                    AddLocalHighScore(i, "Magic Storm 1", 400 + ((i - 1) * 150), 1, 666, "Stormbreaker", false);
                    AddLocalHighScore(i, "Magic Storm 2", 300 + ((i - 1) * 100), 1, 555, "Tempestbreaker", false);
                    AddLocalHighScore(i, "Magic Storm 3", 200 + ((i - 1) * 50), 1, 444, "Windbreaker", false);

                }
            }
        }
    }

    /// <summary>
    /// Inserts one row into the board at index, keeping the board ordered by descending score and
    /// capped at 20 rows. The index must already exist in the outer list, or the indexer throws.
    /// </summary>
    private void AddLocalHighScore(int index, string pilotName, int score, int difficulty, int rating, string shipName, bool twoPlayers, bool replace = false)
    {
        // A null slot is replaced with a fresh list so that the count checks below can run.
        if (Globals.PlayerBinary.LevelHighScores[index] == null)
        {
            Globals.PlayerBinary.LevelHighScores[index] = new List<Globals.LevelHighScore>(20);
        }

        // The first row of an empty board is added directly, and the replace flag is ignored in
        // this case.
        if (Globals.PlayerBinary.LevelHighScores[index].Count == 0)
        {
            Globals.PlayerBinary.LevelHighScores[index].Add(new Globals.LevelHighScore()
            {
                LevelIndex = index,
                PilotName = pilotName,
                ShipName = shipName,
                IsTwoPlayers = twoPlayers,
                Score = score,
                Difficulty = difficulty,
                Rating = rating,
                Date = DateTime.Now
            });
            return;
        }

        // With replace set, a pilot and ship pair keeps only its best entry.
        if (replace)
        {
            // Entries for the same pilot and ship that score no higher than the new score are
            // dropped first.
            Globals.PlayerBinary.LevelHighScores[index].RemoveAll(x => x.PilotName == pilotName && x.ShipName == shipName && x.Score <= score);
            // If a higher entry for that pair is still present, the new score is discarded so the
            // better result survives.
            if (Globals.PlayerBinary.LevelHighScores[index].Any(x => x.PilotName == pilotName && x.ShipName == shipName && x.Score > score))
            {
                return;
            }
        }

        var added = false;
        // The new row goes before the first row it strictly beats, so a tied score lands after the
        // existing equal scores. Only the first 20 positions are checked.
        for (int i = 0; i < Mathf.Min(20, Globals.PlayerBinary.LevelHighScores[index].Count); i++)
        {
            // Example: on a board of 5000, 2500 and 1000, a score of 3000 is inserted at position
            // 1, giving 5000, 3000, 2500 and 1000.
            if (score > Globals.PlayerBinary.LevelHighScores[index][i].Score)
            {
                added = true;
                Globals.PlayerBinary.LevelHighScores[index].Insert(i, new Globals.LevelHighScore()
                {
                    LevelIndex = index,
                    PilotName = pilotName,
                    ShipName = shipName,
                    IsTwoPlayers = twoPlayers,
                    Score = score,
                    Difficulty = difficulty,
                    Rating = rating,
                    Date = DateTime.Now
                });
                break;
            }
        }

        // A score that beats no row is appended only while the board has room; on a full board of
        // 20 it is dropped.
        if (!added && Globals.PlayerBinary.LevelHighScores[index].Count < 20)
        {
            Globals.PlayerBinary.LevelHighScores[index].Add(new Globals.LevelHighScore()
            {
                LevelIndex = index,
                PilotName = pilotName,
                ShipName = shipName,
                IsTwoPlayers = twoPlayers,
                Score = score,
                Difficulty = difficulty,
                Rating = rating,
                Date = DateTime.Now
            });
        }

        // An insertion into a full board leaves 21 rows, and removing index 20 drops the lowest
        // one, bringing the board back to 20.
        if (Globals.PlayerBinary.LevelHighScores[index].Count > 20)
        {
            Globals.PlayerBinary.LevelHighScores[index].RemoveAt(20);
        }
    }

    /// <summary>
    /// Builds a display name of about ten characters. Example: "Alexander" and "Smith" together
    /// have 14 letters, so the result is "A. Smith", while "Ann" and "Lee" give "Ann Lee". When the
    /// combined length is over 10, given must not be empty.
    /// </summary>
    private string GetPlayerName(string family, string given)
    {
        string name;
        // The space is not counted here, so a full name of up to 11 characters, space included, is
        // kept unshortened.
        if ((given + family).Length > 10)
        {
            name = "" + given[0] + ". " + family;
        }
        else
        {
            name = given + " " + family;
        }

        return name;
    }

    /// <summary>
    /// Paints the first 20 buttons under the colour panel with PlayerColors, in the order
    /// GetComponentsInChildren returns them. The panel needs at least 20 buttons and PlayerColors
    /// at least 20 entries.
    /// </summary>
    public void ShowColorPanel()
    {
        PlaySFX(SFXClick);
        SetPlayerData();
        for (int i = 0; i < 20; i++)
        {
            // The same colour is written to the image and to the normal, highlighted and selected
            // tints, so a button keeps its colour when hovered or focused and ClickButtonColor can
            // read it back from normalColor.
            Globals.ConfigureColorPanel.GetComponentsInChildren<Button>()[i].GetComponent<Image>().color = PlayerColors[i];
            ColorBlock cb = Globals.ConfigureColorPanel.GetComponentsInChildren<Button>()[i].colors;
            cb.selectedColor = PlayerColors[i];
            cb.normalColor = PlayerColors[i];
            cb.highlightedColor = PlayerColors[i];
            Globals.ConfigureColorPanel.GetComponentsInChildren<Button>()[i].colors = cb;

            // Any first child of a button, such as an overlay, is switched on each time the panel
            // opens.
            if (Globals.ConfigureColorPanel.GetComponentsInChildren<Button>()[i].transform.childCount > 0)
            {
                Globals.ConfigureColorPanel.GetComponentsInChildren<Button>()[i].transform.GetChild(0).gameObject.SetActive(true);
            }
        }
        Globals.SetGUI(Globals.ConfigureColorPanel);
    }

    public void ExitColorPanel()
    {
        Globals.SetGUI(Globals.SelectControlPanel);
    }

    /// <summary>
    /// Accepts a colour only when its PlayerColors index is below 4. Clicks on other colours play
    /// the click sound and change nothing.
    /// </summary>
    public void ClickButtonColor(Button button)
    {
        PlaySFX(SFXClick);
        // A colour that is not in PlayerColors gives 0, so it is accepted as well.
        int Lock = GetColorLock(button.colors.normalColor);
        if (Lock < 4)
        {
            Globals.Players[Globals.ConfigurePlayerIndex].Color = Globals.ColorToFloat((Color)button.colors.normalColor);
            Player1Panel.GetComponent<Image>().color = Globals.ColorFromFloat(Globals.Players[Globals.ConfigurePlayerIndex].Color);
            Globals.SetGUI(Globals.SelectControlPanel);
            ExitColorPanel();
        }
    }

    /// <summary>
    /// Returns the first PlayerColors index whose colour compares equal to colBtn, using Unity's
    /// Color equality.
    /// </summary>
    private int GetColorLock(Color colBtn)
    {
        for (int col = 0; col < PlayerColors.Length; col++)
        {
            if (PlayerColors[col] == colBtn)
            {
                return col;
            }
        }
        // A colour with no match falls back to index 0.
        return 0;
    }

    /// <summary>
    /// The clip array must not be empty, because Range(0, 0) returns 0 and indexing an empty array
    /// throws.
    /// </summary>
    private void PlayRandomSound(AudioClip[] clips)
    {
        SFXAudioSource.loop = false;
        // The integer overload of Random.Range excludes its upper bound, so every index from 0 to
        // Length − 1 can be chosen.
        SFXAudioSource.clip = clips[UnityEngine.Random.Range(0, clips.Count())];
        SFXAudioSource.Play();
    }

    /// <summary>
    /// Only waits hintTime seconds; a caller that yields on this coroutine is delayed by that much.
    /// </summary>
    public IEnumerator ShowHintFinger(GameObject parentGO, string hintText, int hintTime = 3, bool downwards = false, float shiftX = 0)
    {
        yield return new WaitForSeconds(hintTime);
    }

    public void ShowCredits()
    {
        PlaySFX(SFXClick);
        Globals.SetGUI(Globals.CreditsPanel);
    }


    /// <summary>
    /// Writes the localised unlock condition for item iD, read from PlayerLock slot iD + 100. For
    /// example, iD 5 reads slot 105. A null target, or a code outside 2 to 12, leaves the text as
    /// it was.
    /// </summary>
    public void SetLockText(Text target, int iD)
    {
        if (target != null)
        {
            // The absolute value is taken, so 7 and −7 both pick the same text; the sign of a lock
            // code does not affect which message is shown.
            if (Mathf.Abs(Globals.PlayerBinary.PlayerLock[iD + 100]) == 2)
            {
                target.text = GUITranslator.Instance.GetLocalisedText("_textLockWin2");
            }
            else if (Mathf.Abs(Globals.PlayerBinary.PlayerLock[iD + 100]) == 3)
            {
                target.text = GUITranslator.Instance.GetLocalisedText("_textLockWin3");
            }
            else if (Mathf.Abs(Globals.PlayerBinary.PlayerLock[iD + 100]) == 4)
            {
                target.text = GUITranslator.Instance.GetLocalisedText("_textLockNoReset");
            }
            else if (Mathf.Abs(Globals.PlayerBinary.PlayerLock[iD + 100]) == 5)
            {
                target.text = GUITranslator.Instance.GetLocalisedText("_textLockWin1Manual");
            }
            else if (Mathf.Abs(Globals.PlayerBinary.PlayerLock[iD + 100]) == 6)
            {
                target.text = GUITranslator.Instance.GetLocalisedText("_textLockWin1KI");
            }
            else if (Mathf.Abs(Globals.PlayerBinary.PlayerLock[iD + 100]) == 7)
            {
                target.text = GUITranslator.Instance.GetLocalisedText("_textLock500Coins");
            }
            else if (Mathf.Abs(Globals.PlayerBinary.PlayerLock[iD + 100]) == 8)
            {
                target.text = GUITranslator.Instance.GetLocalisedText("_textLock200Points");
            }
            else if (Mathf.Abs(Globals.PlayerBinary.PlayerLock[iD + 100]) == 9)
            {
                target.text = GUITranslator.Instance.GetLocalisedText("_textLockBuySpoiler");
            }
            else if (Mathf.Abs(Globals.PlayerBinary.PlayerLock[iD + 100]) == 10)
            {
                target.text = GUITranslator.Instance.GetLocalisedText("_textLockCollect8Batteries");
            }
            else if (Mathf.Abs(Globals.PlayerBinary.PlayerLock[iD + 100]) == 11)
            {
                target.text = GUITranslator.Instance.GetLocalisedText("_textLock300Points");
            }
            else if (Mathf.Abs(Globals.PlayerBinary.PlayerLock[iD + 100]) == 12)
            {
                target.text = GUITranslator.Instance.GetLocalisedText("_textLockWin4");
            }
        }
    }

    /// <summary>
    /// Restores the cursor before the restart dialog opens, so the player can click it.
    /// </summary>
    public void BackToStart()
    {
        Cursor.visible = true;
        PlaySFX(SFXClick);
        StartCoroutine(ShowConfirmationDialogRestart(_textQuestionRestart, _textYes, _textNo, ""));
    }

    public void ClickMail()
    {
        EmailUs();
    }

    /// <summary>
    /// Opens a mail draft in the system mail client. The body carries the device model, OS, memory
    /// and graphics details, so the reply has the system information.
    /// </summary>
    private void EmailUs()
    {
        string email = "feedback@game-support.example";
        string subject = MyEscapeURL("Feedback/Suggestions");
        // Subject and body are escaped separately, because they become query values of the mailto
        // link.
        string body = MyEscapeURL("Please give us your feedback, tell us your suggestions...\n\n\n\n________\n\nPlease Do Not Modify This\n\nModel: " + SystemInfo.deviceModel + "\n\nOS: " + SystemInfo.operatingSystem + "\n\nMemory: " + SystemInfo.systemMemorySize.ToString() + "\n\nGraphic: " + SystemInfo.graphicsDeviceName + "\n\nGraphic Memory: " + SystemInfo.graphicsMemorySize.ToString() + "\n\n________");
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    /// <summary>
    /// Prepares text to be a value in a mailto query.
    /// </summary>
    string MyEscapeURL(string url)
    {
        // EscapeURL writes spaces as '+', which mail clients would show literally; turning them
        // into %20 keeps real spaces. For example, "a b" becomes "a+b" and then "a%20b".
        return UnityWebRequest.EscapeURL(url).Replace("+", "%20");
    }

    public void ClickHome()
    {
        Application.OpenURL("https://steamcommunity.com/app/2521460/");
    }

    /// <summary>
    /// Spawns a message box under the main canvas and waits, one frame per step, for its answer.
    /// YES quits the application and CANCEL removes the box; any other result ends the coroutine
    /// without destroying the box.
    /// </summary>
    IEnumerator ShowConfirmationDialogQuit(string dialogText, string yesText, string noText, string closeText)
    {
        GameObject dialogObject = Instantiate(messageBox, MainCanvas.transform);
        MessageBox dialog = dialogObject.GetComponent<MessageBox>();

        dialog.Init(dialogText, yesText, noText);

        // The result stays NONE until the player answers, so the coroutine yields each frame
        // instead of blocking the main thread.
        while (dialog.result == dialog.NONE)
        {
            yield return null;
        }

        // Application.Quit has no effect inside the editor, only in a built player.
        if (dialog.result == dialog.YES)
        {
            Application.Quit();
        }
        else if (dialog.result == dialog.CANCEL)
        {
            PlaySFX(SFXClick);
            Destroy(dialog.gameObject);
        }
    }

    /// <summary>
    /// Works the same way as the quit dialog, but YES saves and returns to the start panel instead
    /// of quitting.
    /// </summary>
    IEnumerator ShowConfirmationDialogRestart(string dialogText, string yesText, string noText, string closeText)
    {
        GameObject dialogObject = Instantiate(messageBox, MainCanvas.transform);
        MessageBox dialog = dialogObject.GetComponent<MessageBox>();

        dialog.Init(dialogText, yesText, noText);

        while (dialog.result == dialog.NONE)
        {
            yield return null;
        }

        // The game is saved before the GUI switches to the start panel, and the GUI is then
        // retranslated for the newly shown panel.
        if (dialog.result == dialog.YES)
        {
            PlaySFX(SFXClick);
            Globals.SaveGame();
            Globals.SetGUI(Globals.StartPanel);
            TranslateGui(true);
            Destroy(dialog.gameObject);
        }
        else if (dialog.result == dialog.CANCEL)
        {
            PlaySFX(SFXClick);
            Destroy(dialog.gameObject);
        }
    }

    /// <summary>
    /// Fills the results screen after a mission and records its scores. In non-arcade modes the
    /// scores are multiplied by ScoreFactor in place, so this must run once per result; a second
    /// call would scale them again. It must also run before ResetTempItems clears CurrentScore.
    /// </summary>
    public void FillStaticsString()
    {
        Globals.CalcOverallScore();
        _updateStatics = true;
        // The mission counters start at "0" next to a label carrying the level total, and
        // categories with no targets are blanked.
        if (Globals.LevelAsteroids > 0)
        {
            MissionAsteroidsNo.text = "0";
            MissionAsteroidsLabel.text = GUITranslator.Instance.GetLocalisedText("_AsteroidsDestroyed") + " (" + Globals.LevelAsteroids.ToString() + ")";
        }
        else
        {
            MissionAsteroidsNo.text = "";
            MissionAsteroidsLabel.text = "";
        }
        if (Globals.LevelEnemies > 0)
        {
            MissionEnemiesNo.text = "0";
            MissionEnemiesLabel.text = GUITranslator.Instance.GetLocalisedText("_EnemiesDestroyed") + " (" + Globals.LevelEnemies.ToString() + ")";
        }
        else
        {
            MissionEnemiesNo.text = "";
            MissionEnemiesLabel.text = "";
        }
        if (Globals.LevelStructures > 0)
        {
            MissionStructuresNo.text = "0";
            MissionStructuresLabel.text = GUITranslator.Instance.GetLocalisedText("_StructuresDestroyed") + " (" + Globals.LevelStructures.ToString() + ")";
        }
        else
        {
            MissionStructuresNo.text = "";
            MissionStructuresLabel.text = "";
        }
        if (Globals.LevelBoss > 0)
        {
            MissionBossNo.text = "0";
            MissionBossLabel.text = GUITranslator.Instance.GetLocalisedText("_BossesDestroyed") + " (" + Globals.LevelBoss.ToString() + ")";
        }
        else
        {
            MissionBossNo.text = "";
            MissionBossLabel.text = "";
        }
        MissionDamageNo.text = Globals.Players[0].TempDamageTaken.ToString("F0");
        MissionDamageLabel.text = GUITranslator.Instance.GetLocalisedText("_DamageTaken");

        // In arcade mode the raw score is kept and only the single stored arcade best is compared.
        if (Globals.GameMode == GameModes.Arcade)
        {
            TextYourScoreInfo.text = "";
            // The message is chosen before ArcadeHiscore is updated, so the comparison here is
            // against the previous best.
            if (Globals.Players[0].CurrentScore > Globals.PlayerBinary.ArcadeHiscore)
            {
                TextFailedReason.text = GUITranslator.Instance.GetLocalisedText("_Congrats!") + "\n" + GUITranslator.Instance.GetLocalisedText("_YourArcadeScoreIs") + "\n" + GUITranslator.Instance.GetLocalisedText("_NewArcadeHiscore") + ": " + Globals.Players[0].CurrentScore.ToString();
            }
            else
            {
                TextFailedReason.text = GUITranslator.Instance.GetLocalisedText("_NoNewArcadeHiscore") + "\n" + GUITranslator.Instance.GetLocalisedText("_ArcadeHiscore") + ": " + Globals.PlayerBinary.ArcadeHiscore.ToString();

            }
            // The new best is written and the binary save is stored straight away, separately from
            // SaveGame at the end.
            if (Globals.Players[0].CurrentScore > Globals.PlayerBinary.ArcadeHiscore)
            {
                Globals.PlayerBinary.ArcadeHiscore = Globals.Players[0].CurrentScore;
                Globals.SaveBinary();

            }
            // In a two-player game the second pilot's row is added first, with the partner's name
            // prefixed by "& " in place of a ship name. Both rows use player 0's rating.
            if (Globals.Players.Count == 2)
            {
                AddHighScore(Globals.LevelIndex, Globals.Players[1].PilotName, Globals.Players.Count == 2 ? "& " + Globals.Players[0].PilotName : Globals.Players[0].InitShipName, Globals.Players.Count == 2, Globals.Players[1].CurrentScore, (int)Globals.Players[0].Rating);
            }
            AddHighScore(Globals.LevelIndex, Globals.Players[0].PilotName, Globals.Players.Count == 2 ? "& " + Globals.Players[1].PilotName : Globals.Players[0].InitShipName, Globals.Players.Count == 2, Globals.Players[0].CurrentScore, (int)Globals.Players[0].Rating);
        }
        else
        {
            TextYourScoreInfo.text = GUITranslator.Instance.GetLocalisedText("_ScoreMultiplier") + Globals.ScoreFactor.ToString("F2");
            // The cast truncates. Example: a factor of 1.25 on 1003 gives 1253.75, which is stored
            // as 1253.
            Globals.Players[0].CurrentScore = (int)(Globals.ScoreFactor * Globals.Players[0].CurrentScore);
            if (Globals.Players.Count == 2)
            {
                Globals.Players[1].CurrentScore = (int)(Globals.ScoreFactor * Globals.Players[1].CurrentScore);
            }
            // Level index 0 records nothing; any other level updates planet slot LevelIndex − 1
            // and its boards.
            if (Globals.LevelIndex > 0)
            {
                // A higher result replaces the planet best, and CalcOverallScore is rerun so the
                // overall score shown next includes it.
                if (Globals.Players[0].CurrentScore > Globals.Players[0].Planets[Globals.LevelIndex - 1].Hiscore)
                {
                    Globals.Players[0].Planets[Globals.LevelIndex - 1].Hiscore = Globals.Players[0].CurrentScore;
                    Globals.CalcOverallScore();
                }
                if (Globals.Players.Count == 2)
                {
                    AddHighScore(Globals.LevelIndex, Globals.Players[1].PilotName, Globals.Players.Count == 2 ? "& " + Globals.Players[0].PilotName : Globals.Players[0].InitShipName, Globals.Players.Count == 2, Globals.Players[1].CurrentScore, (int)Globals.Players[0].Rating);
                    if (Globals.Players[1].CurrentScore > Globals.Players[0].Planets[Globals.LevelIndex - 1].Hiscore)
                    {
                        Globals.Players[0].Planets[Globals.LevelIndex - 1].Hiscore = Globals.Players[1].CurrentScore;
                        Globals.CalcOverallScore();
                    }
                }
                AddHighScore(Globals.LevelIndex, Globals.Players[0].PilotName, Globals.Players.Count == 2 ? "& " + Globals.Players[1].PilotName : Globals.Players[0].InitShipName, Globals.Players.Count == 2, Globals.Players[0].CurrentScore, (int)Globals.Players[0].Rating);
            }
        }

        FillScoreInfo();
        Globals.SaveGame();
    }

    private void FillScoreInfo()
    {
        // Makes sure the tables exist before boards 0, 1 and LevelIndex + 1 are indexed.
        CheckOrAddHighscoreTables();
        // Any exception is only logged, so the fields set before the failure stay filled and the
        // panel still opens.
        try
        {
            if (Globals.GameMode == GameModes.Arcade)
            {
                TextYourScore.text = GUITranslator.Instance.GetLocalisedText("_ArcadeScore") + ": " + Globals.Players[0].CurrentScore.ToString();
                TextYourScoreOverall.text = "";
                TextYourScoreOverall.gameObject.SetActive(false);
            }
            else
            {
                TextYourScoreOverall.gameObject.SetActive(true);
                TextYourScore.text = GUITranslator.Instance.GetLocalisedText("_MissionScore") + ": " + Globals.Players[0].CurrentScore.ToString();

                TextYourScoreOverall.text = GUITranslator.Instance.GetLocalisedText("_OverallScore") + ": " + Globals.Players[0].OverallScore.ToString();
            }
            // The option value is compared in lowercase, so "True" and "TRUE" also enable the
            // placeholders that the online results overwrite later.
            if (GameOptions.Instance.GetOptionValueByName("AllowOnlineHigh").ToLower() == "true")
            {
                TextOnlineOaPlace.text = GUITranslator.Instance.GetLocalisedText("_Waiting...");
                TextOnlineMiPlace.text = GUITranslator.Instance.GetLocalisedText("_Waiting...");
                TextOnlineOaHi.text = GUITranslator.Instance.GetLocalisedText("_Waiting...");
                TextOnlineMiHi.text = GUITranslator.Instance.GetLocalisedText("_Waiting...");
            }
            else
            {
                TextOnlineOaPlace.text = "";
                TextOnlineMiPlace.text = "";
                TextOnlineOaHi.text = "";
                TextOnlineMiHi.text = "";
            }
            if (Globals.GameMode == GameModes.Arcade)
            {
                // FirstOrDefault returns a default row with Score 0 when no row matches, and that
                // is wrapped as a value. The Score > 0 test is what rejects a pilot who is not on
                // the board.
                Globals.LevelHighScore? arcadeLocalPlace = Globals.PlayerBinary.LevelHighScores[1].FirstOrDefault(pair => pair.PilotName == Globals.Players[0].PilotName);
                // The place is the 1-based position of the first row equal to the one found. For
                // example, a pilot in the third row reads "3".
                if (arcadeLocalPlace.HasValue && arcadeLocalPlace.Value.Score > 0 && (Array.IndexOf(Globals.PlayerBinary.LevelHighScores[1].ToArray(), arcadeLocalPlace) + 1) > 0)
                {
                    TextLocalOaPlace.text = GUITranslator.Instance.GetLocalisedText("_LocalArcadePlace") + ": " + (Array.IndexOf(Globals.PlayerBinary.LevelHighScores[1].ToArray(), arcadeLocalPlace) + 1).ToString(); 
                }
                else
                {
                    TextLocalOaPlace.text = GUITranslator.Instance.GetLocalisedText("_NoLocalArcadePlace");
                }
                TextLocalOaHi.text = GUITranslator.Instance.GetLocalisedText("_LocalArcadeTopScore") + ": " + Globals.PlayerBinary.ArcadeHiscore.ToString();
                TextLocalMiPlace.text = "";
                TextLocalMiHi.text = "";
            }
            else
            {
                Globals.LevelHighScore? overallLocalPlace = Globals.PlayerBinary.LevelHighScores[0].FirstOrDefault(pair => pair.PilotName == Globals.Players[0].PilotName);
                if (overallLocalPlace.HasValue && overallLocalPlace.Value.Score > 0 && (Array.IndexOf(Globals.PlayerBinary.LevelHighScores[0].ToArray(), overallLocalPlace) + 1) > 0)
                {
                    TextLocalOaPlace.text = GUITranslator.Instance.GetLocalisedText("_LocalOverallPlace") + ": " + (Array.IndexOf(Globals.PlayerBinary.LevelHighScores[0].ToArray(), overallLocalPlace) + 1).ToString(); 
                }
                else
                {
                    TextLocalOaPlace.text = GUITranslator.Instance.GetLocalisedText("_NoLocalOverallPlace");
                }


                // The mission board is read at LevelIndex + 1.
                Globals.LevelHighScore? missionLocalPlace = Globals.PlayerBinary.LevelHighScores[(Globals.LevelIndex + 1)].FirstOrDefault(pair => pair.PilotName == Globals.Players[0].PilotName);

                if (missionLocalPlace.HasValue && missionLocalPlace.Value.Score > 0 && (Array.IndexOf(Globals.PlayerBinary.LevelHighScores[(Globals.LevelIndex + 1)].ToArray(), missionLocalPlace) + 1) > 0)
                {
                    TextLocalMiPlace.text = GUITranslator.Instance.GetLocalisedText("_LocalMissionPlace") + ": " + (Array.IndexOf(Globals.PlayerBinary.LevelHighScores[(Globals.LevelIndex + 1)].ToArray(), missionLocalPlace) + 1).ToString(); 
                }
                else
                {
                    TextLocalMiPlace.text = GUITranslator.Instance.GetLocalisedText("_NoLocalMissionPlace");
                }

                // The overall table holds at least its seed rows, made above when none existed.
                TextLocalOaHi.text = GUITranslator.Instance.GetLocalisedText("_OverallLevelTopScore") + ": " + Globals.PlayerBinary.LevelHighScores[0][0].Score.ToString();
                int TopScoreAmount = 0;
                // An empty mission board shows a top score of 0 instead of indexing a missing row.
                if (Globals.PlayerBinary.LevelHighScores[(Globals.LevelIndex + 1)].Count > 0)
                {
                    TopScoreAmount = Globals.PlayerBinary.LevelHighScores[(Globals.LevelIndex + 1)][0].Score;
                }
                TextLocalMiHi.text = GUITranslator.Instance.GetLocalisedText("_LocalMissionTopScore") + ": " + TopScoreAmount.ToString();
            }

        }
        catch (Exception ex)
        {
            Debug.LogError("Error in FillScoreInfo: " + ex);
        }
    }

    /// <summary>
    /// Clears the per-mission counters, score and collected items of every player. Calling it
    /// before FillStaticsString would make the results show zeros.
    /// </summary>
    internal void ResetTempItems()
    {
        if (Globals.Players.Count > 0)
        {
            for (int i = 0; i < Globals.Players.Count; i++)
            {
                Globals.Players[i].TempAsteroidsDestroyed = 0;
                Globals.Players[i].TempBossDestroyed = 0;
                Globals.Players[i].TempStructDestroyed = 0;
                Globals.Players[i].TempDamageTaken = 0;
                Globals.Players[i].TempEnemiesDestroyed = 0;
                Globals.Players[i].CurrentScore = 0;
                Globals.Players[i].TemporaryCrapMetal = 0;
                Globals.Players[i].TemporaryGoodMetal = 0;
                Globals.Players[i].TemporaryGreatMetal = 0;
                Globals.Players[i].TemporaryPlasma = 0;
                Globals.Players[i].TemporaryBigPlasma = 0;
                Globals.Players[i].TemporaryTitanium = 0;
                Globals.Players[i].TemporaryIridium = 0;
                Globals.Players[i].TemporaryAdmantium = 0;
                Globals.Players[i].TemporaryKeys = 0;
                Globals.Players[i].TempSecretPrototype = false;
            }
        }
    }

    /// <summary>
    /// The trophy list is refreshed after its panel is activated by SetGUI.
    /// </summary>
    public void ShowTrophies()
    {
        PlaySFX(SFXClick);
        MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareTrophy, true);
        Globals.SetGUI(Globals.TrophiesPanel);
        Globals.TrophiesPanel.GetComponent<AchievmentsTrophies>().Refresh();

    }

    /// <summary>
    /// Stores the response body in the shared highScores field once the request has finished,
    /// replacing any earlier text. The request object is disposed when the using block ends.
    /// </summary>
    IEnumerator GetRequest(string url)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();
            highScores = www.downloadHandler.text;
        }
    }

    // Reads the boards back after AddHighScore sent the scores: the player's place and the top
    // score of each board named by its tag ("AR", "OA" or a level index); rows come best first.
    IEnumerator FillScoreOnline(string[] flags, string pilotName)
    {
        yield return GetRequest(dreamloWebserviceURL + LeaderBoard.publicCode + "/pipe");
        foreach (var flag in flags)
        {
            // Each row's first pipe field is "name#tag", and the second field is the score. For
            // example, "Ann#OA|5400" belongs to board OA. Rows are kept in the order they were
            // received.
            var board = highScores.Split('\n').Where(row => row != "" && row.Split('|')[0].Split('#')[1] == flag).ToList();
            // FindIndex gives −1 for a pilot who is absent, so the place passed on is "0". Each
            // tag must have at least one row, because board[0] supplies the top score.
            FillScoreInfoOnline((board.FindIndex(row => row.Split('|')[0].Split('#')[0] == pilotName) + 1).ToString(), board[0].Split('|')[1], flag);
        }
    }

    /// <summary>
    /// Always opens on board 0, the overall board; the shared index is reset so later paging starts
    /// from there.
    /// </summary>
    public void ShowLeaderboards()
    {
        PlaySFX(SFXClick);
        MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareScore, true);
        Globals.SetGUI(Globals.LeaderBoardPanel);
        _leaderboardIndex = 0;
        StartCoroutine(FillLeaderBoards(_leaderboardIndex));
    }

    /// <summary>
    /// Fills the local board at once, then waits for the online data if it is enabled and titles
    /// the panel by board index.
    /// </summary>
    IEnumerator FillLeaderBoards(int levelIndex)
    {
        FillHiscoresLocal(levelIndex);
        if (!_steamLeaderBoards && GameOptions.Instance.GetOptionValueByName("AllowOnlineHigh").ToLower() == "true")
        {
            // Text that is already cached is reused; a fetch is started only when none has arrived
            // yet.
            if (String.IsNullOrEmpty(highScores))
            {
                StartCoroutine(GetRequest(dreamloWebserviceURL + LeaderBoard.publicCode + "/pipe"));
            }

            int count = 0;
            LeaderBoardIndexText.text = GUITranslator.Instance.GetLocalisedText("_ReceivingData"); 
            // Polls once a second for at most 4 seconds. The fetch keeps running after the wait
            // ends, so later views can still use its text.
            while (count < 4 && String.IsNullOrEmpty(highScores))
            {
                yield return new WaitForSeconds(1f);
                count++;
            }
            WaitIndicator.SetActive(false);
            // The warning reports only that no text arrived within the wait, not whether the
            // request failed.
            if (String.IsNullOrEmpty(highScores))
            {
                LeaderBoardWarning.text = GUITranslator.Instance.GetLocalisedText("_ErrorReceiving");
            }
            else
            {
                LeaderBoardWarning.text = "";
            }
        }
        else if (_steamLeaderBoards)
        {
            FillHiscoresSteam(levelIndex);
        }
        else if (GameOptions.Instance.GetOptionValueByName("AllowOnlineHigh").ToLower() == "true")
        {
            WaitIndicator.SetActive(false);
            LeaderBoardWarning.text = GUITranslator.Instance.GetLocalisedText("_OnlineForbidden");
        }

        // Board 0 is overall and board 1 is arcade; board n from 2 upward is mission n − 1, whose
        // hint is cut at its first colon for the title. For example, board 3 shows mission 2 with
        // the hint of LevelDatas[2].
        if (!_steamLeaderBoards)
        {
            if (levelIndex == 0)
            {
                LeaderBoardIndexText.text = GUITranslator.Instance.GetLocalisedText("_OverallHiscores");
            }
            else if (levelIndex == 1)
            {
                LeaderBoardIndexText.text = GUITranslator.Instance.GetLocalisedText("_ArcadeHiscores");
            }
            else
            {
                LeaderBoardIndexText.text = GUITranslator.Instance.GetLocalisedText("_HiscoresForMission") + " " + (levelIndex - 1).ToString() + ": " + GUITranslator.Instance.GetLocalisedText(GalaxySpawner.Instance.LevelDatas[levelIndex - 1].Hint).Split(":")[0];
            }
        }
        if (GameOptions.Instance.GetOptionValueByName("AllowOnlineHigh").ToLower() == "true" && !_steamLeaderBoards)
        {
            FillHiscoresOnline(levelIndex);
        }

        // Resets the scroll position last, after every list has been filled.
        HiscoreSetScrollLocation();
    }
}
