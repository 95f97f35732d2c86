/*
 * Picks two daily quests and one weekly quest from fixed key lists using the current date. It
 * shows them with the time remaining, tests them against the day and week counters of
 * Globals.Players[0] (many quests also accept a sum with player 1 in co-op), and pays resource
 * awards when the player claims one. FillQuests, run from Start, builds the key lists.
 * GetQuestOfTheDay then sets the three slot indexes that CheckQuests, UpdateButton,
 * CheckQuestsForInfo, ResolveQuestOfTheDay and GetQuestText all read, so it must run before them
 * or every slot stays at index 0. Claimed state lives in the player's DayDone1, DayDone2 and
 * WeekDone flags, while the once-per-session alert flags kept here are cleared by ResetAlert.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace Assets.Scripts
{
    public class QuestOfThe : MonoBehaviour
    {
        /// <summary>
        /// Labels and images set in the editor; UpdateButton shows the images only for slots
        /// already claimed.
        /// </summary>
        public Text QuestOfDay1;
        public Text QuestOfDay2;
        public Text RemainDay1;

        public Image QuestOfDay1Image;
        public Image QuestOfDay2Image;
        public Image QuestOfWeekImage;

        public Text QuestOfWeek;
        public Text RemainWeek;

        public Text SolvedQuest;
        public Text SolvedAward;

        /// <summary>
        /// Claim button; ButtonQuestEnabled needs a BlinkUI component and a child Text on it.
        /// </summary>
        public Button ButtonQuest;
        
        /// <summary>
        /// Quest keys in the order CheckQuests numbers them: a key's position is the branch index
        /// that tests it, so reordering or inserting entries changes which condition each quest
        /// text is paired with. The count, 19, is also the modulus for the daily picks.
        /// </summary>
        internal List<string> DayQuests;

        /// <summary>
        /// Weekly keys; a key's position matches its week branch in CheckQuests, and the count, 4,
        /// is the modulus for the weekly pick.
        /// </summary>
        internal List<string> WeekQuests;

        /// <summary>
        /// Slot indexes into DayQuests and WeekQuests, set by GetQuestOfTheDay; they stay 0 until
        /// it runs.
        /// </summary>
        private int _dayIndex1;
        private int _dayIndex2;
        private int _weekIndex;

        /// <summary>
        /// Set once a quest-ready alert has been shown for a slot, so CheckQuestsForInfo raises it
        /// only once until ResetAlert clears it.
        /// </summary>
        private bool _day1InfoShown;
        private bool _day2InfoShown;
        private bool _weekInfoShown;

        /// <summary>
        /// Once-flags for the near-hiscore alert and the beaten-hiscore alert in
        /// CheckQuestsForInfo, also cleared by ResetAlert.
        /// </summary>
        private bool _localScoreLevelBefore;
        private bool _localScoreLevel;

        /// <summary>
        /// Dimmed text color for quests already claimed.
        /// </summary>
        Color ColorDoneQuest = new Color(0.2f,0.2f,0.2f);

        /// <summary>
        /// Only the key lists are built here; the slots are chosen later by GetQuestOfTheDay.
        /// </summary>
        private void Start()
        {
            FillQuests();
        }

        void Update()
        {
        }

        public void FillQuests()
        {
            // Rebuilt on each call, replacing any earlier list.
            DayQuests = new List<string>
            {
                "_Quest42Asteroids",
                "_Quest42Insectoids",
                "_Quest42Bugs",
                "_Quest42Pirates",
                "_Quest16Water",
                "_QuestCollect16Energy",
                "_QuestFinish6400",
                "_QuestCollectKeys",
                "_QuestShoot16",
                "_QuestRetro",
                "_QuestFinishTopDown",
                "_QuestFinishSidescroll",
                "_QuestDefeat2Boss",
                "_QuestPass250",
                "_QuestPass8",
                "_QuestCombos",
                "_QuestSucceedMovement",
                "_QuestSucceedLifesystem",
                "_QuestSucceedWeapons"
            };
            WeekQuests = new List<string>
            {
                "_QuestWeek3Boss",
                "_QuestWeek64M",
                "_QuestWeek666",
                "_QuestWeek8Parts"
            };
        }

        /// <summary>
        /// Chooses the three slots from today's date, fills the labels and then refreshes colors
        /// and the claim button. Any exception, for example from a missing translator or from lists
        /// not yet filled, is logged, and the labels not yet reached keep their old text.
        /// </summary>
        public void GetQuestOfTheDay()
        {
            try
            {
                // The week number comes from the current culture's calendar and week rules, so the
                // weekly pick can differ between cultures on the same day.
                var cultureInfo = CultureInfo.CurrentCulture;
                var myCal = cultureInfo.Calendar;

                // Gets the DTFI properties required by GetWeekOfYear.
                var myWeekRule = cultureInfo.DateTimeFormat.CalendarWeekRule;
                var myFirstDOW = cultureInfo.DateTimeFormat.FirstDayOfWeek;

                // DayOfYear runs from 1 to 366 and is taken modulo the 19 keys. Example: day 45
                // gives 45 % 19 = 7, the keys quest.
                _dayIndex1 = DateTime.Now.DayOfYear % DayQuests.Count;
                QuestOfDay1.text = GUITranslator.Instance.GetLocalisedText(DayQuests[_dayIndex1]);

                // The offset of 17 gives a second quest; with 19 keys the two slots never
                // coincide, because 17 is not a multiple of 19. Day 45: (45 + 17) % 19 = 62 % 19 =
                // 5.
                _dayIndex2 = (DateTime.Now.DayOfYear+17) % DayQuests.Count;
                QuestOfDay2.text = GUITranslator.Instance.GetLocalisedText(DayQuests[_dayIndex2]);

                // Time left until local midnight, shown as its hour and minute parts; at 18:30
                // that is 5 hours, 30 minutes.
                TimeSpan remain = TimeSpan.FromHours(24)- DateTime.Now.TimeOfDay;
                string timeStr = string.Format("{0} {1}, {2} {3}", GUITranslator.Instance.GetLocalisedText("_Hours:"),
                    remain.Hours,
                    GUITranslator.Instance.GetLocalisedText("_Minutes:"), remain.Minutes);
                RemainDay1.text = GUITranslator.Instance.GetLocalisedText("_Remain") + " " + timeStr;

                // Week number modulo the 4 weekly keys; week 10 gives 10 % 4 = 2, the 666 quest.
                _weekIndex = myCal.GetWeekOfYear(DateTime.Now, myWeekRule, myFirstDOW) % WeekQuests.Count;
                QuestOfWeek.text = GUITranslator.Instance.GetLocalisedText(WeekQuests[_weekIndex]);

                var date = DateTime.Today;
                // Steps back to the latest Sunday, since DayOfWeek numbers Sunday as 0 regardless
                // of the culture's FirstDayOfWeek.
                date = date.AddDays(-(int) DateTime.Today.DayOfWeek);
                // Sunday plus 8 days is midnight starting the Monday after next Sunday. On a
                // Wednesday at 10:00 that is 4 days 14 hours away.
                var diff = date.AddDays(8) - DateTime.Now;
                string remainText;
                // Shows days and hours while at least one full day remains; in the last day it
                // switches to hours and minutes.
                if (diff.Days > 0)
                    remainText = string.Format("{0} {1}, {2} {3}", GUITranslator.Instance.GetLocalisedText("_Days:"),
                        diff.Days,
                        GUITranslator.Instance.GetLocalisedText("_Hours:"), diff.Hours);
                else
                    remainText = string.Format("{0} {1}, {2} {3}", GUITranslator.Instance.GetLocalisedText("_Hours:"),
                        diff.Hours,
                        GUITranslator.Instance.GetLocalisedText("_Minutes:"), diff.Minutes);

                RemainWeek.text = GUITranslator.Instance.GetLocalisedText("_Remain") + " " + remainText;
                // Reached only when every label was filled without throwing.
                UpdateButton();
            }
            catch (Exception ex)
            {
                Debug.LogError("GetQuestOfTheDay" + ex);
            }
        }

        /// <summary>
        /// Tests quest conditions and returns whether one is met. With both indexes at -1 it tests
        /// the open day slots and then the open week slot. A checkDayIndex of 0 or more tests
        /// exactly that daily quest, and a checkWeekIndex with checkDayIndex at -1 tests only that
        /// weekly quest. With reset true, level-end quests clear LevelSuccessful; display and alert
        /// callers pass false to leave it in place.
        /// </summary>
        private bool CheckQuests(int checkDayIndex = -1, int checkWeekIndex = -1, bool reset = true)
        {
            // Read before any branch can clear LevelSuccessful, so a resetting branch still judges
            // by the value the level ended with.
            var levelSuccessful = Globals.Players[0].LevelSuccessful;
            // Skips the daily branches only when a weekly quest is requested by index.
            if (checkDayIndex > -1 || checkWeekIndex == -1)
            {
                // Each branch matches an open slot holding this quest index, or an explicit
                // checkDayIndex. Branches run in quest order and most of them return whether met
                // or not, so in the all-slots mode the lower-indexed open slot decides: with slots
                // 10 and 5 both open, only quest 5's result is returned.
                if ((_dayIndex1 == 0 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 0 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 0)
                {
                    // Met by player 0 alone, or by the sum of players 0 and 1 when a second player
                    // exists; most daily counters below follow this pattern.
                    return (Globals.Players[0].DayAsteroidsDestroyed >= 42 ||
                            (Globals.Players.Count > 1 &&
                             Globals.Players[0].DayAsteroidsDestroyed + Globals.Players[1].DayAsteroidsDestroyed >= 42));
                }

                if ((_dayIndex1 == 1 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 1 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 1)
                {
                    return (Globals.Players[0].DayInsectoidsDestroyed >= 42 ||
                            (Globals.Players.Count > 1 &&
                             Globals.Players[0].DayInsectoidsDestroyed + Globals.Players[1].DayInsectoidsDestroyed >=
                             42));
                }

                if ((_dayIndex1 == 2 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 2 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 2)
                {
                    return (Globals.Players[0].DayBugsDestroyed >= 42 ||
                            (Globals.Players.Count > 1 &&
                             Globals.Players[0].DayBugsDestroyed + Globals.Players[1].DayBugsDestroyed >= 42));
                }

                if ((_dayIndex1 == 3 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 3 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 3)
                {
                    return (Globals.Players[0].DayPiratesDestroyed >= 42 ||
                            (Globals.Players.Count > 1 &&
                             Globals.Players[0].DayPiratesDestroyed + Globals.Players[1].DayPiratesDestroyed >= 42));
                }

                if ((_dayIndex1 == 4 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 4 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 4)
                {
                    return (Globals.Players[0].DaySealifeDestroyed >= 16 ||
                            (Globals.Players.Count > 1 &&
                             Globals.Players[0].DaySealifeDestroyed + Globals.Players[1].DaySealifeDestroyed >= 16));
                }

                if ((_dayIndex1 == 5 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 5 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 5)
                {
                    return (Globals.Players[0].DayCollectedEnergyItems >= 16 ||
                            (Globals.Players.Count > 1 &&
                             Globals.Players[0].DayCollectedEnergyItems + Globals.Players[1].DayCollectedEnergyItems >=
                             16));
                }

                if ((_dayIndex1 == 6 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 6 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 6)
                {
                    // Solo needs LevelIndex above 0, while the co-op sum has no level check.
                    return (
                        (Globals.LevelIndex > 0 && Globals.Players[0].CurrentScore >= 6400) ||
                        (Globals.Players.Count > 1 &&
                         Globals.Players[0].CurrentScore + Globals.Players[1].CurrentScore >= 6400));
                }

                if ((_dayIndex1 == 7 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 7 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 7)
                {
                    return (
                        (Globals.Players[0].TemporaryKeys >= 4) ||
                        (Globals.Players.Count > 1 &&
                         Globals.Players[0].TemporaryKeys + Globals.Players[1].TemporaryKeys >= 4));
                }

                if ((_dayIndex1 == 8 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 8 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 8)
                {
                    // All three counters must each reach 16, for player 0 alone or, in co-op, each
                    // as a two-player sum.
                    return (
                        (Globals.Players[0].DayBugsDestroyed >= 16 && Globals.Players[0].DayAsteroidsDestroyed >= 16 &&
                         Globals.Players[0].DayPiratesDestroyed >= 16) ||
                        (Globals.Players.Count > 1 && Globals.Players[0].DayBugsDestroyed +
                            Globals.Players[1].DayBugsDestroyed >= 16 && Globals.Players[0].DayAsteroidsDestroyed +
                            Globals.Players[1].DayAsteroidsDestroyed >= 16 && Globals.Players[0].DayPiratesDestroyed +
                            Globals.Players[1].DayPiratesDestroyed >= 16));
                }

                if ((_dayIndex1 == 9 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 9 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 9)
                {
                    // Cleared whether or not the quest turns out met, unlike quests 16 to 18,
                    // which clear it only on success.
                    if (reset) Globals.Players[0].LevelSuccessful = false;
                    return (Globals.LevelIndex > 0 &&
                            (levelSuccessful && (Globals.Players[0].AscIIRetro)));
                }

                if ((_dayIndex1 == 10 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 10 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 10)
                {
                    if (reset) Globals.Players[0].LevelSuccessful = false;
                    // Counts only a successful level played outside side-scroller mode; quest 11
                    // below is the reverse.
                    return (Globals.LevelIndex > 0 &&
                            (levelSuccessful && (!Globals.Players[0].SideScroller)));
                }

                if ((_dayIndex1 == 11 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 11 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 11)
                {
                    if (reset) Globals.Players[0].LevelSuccessful = false;
                    return (Globals.LevelIndex > 0 &&
                            (levelSuccessful && (Globals.Players[0].SideScroller)));
                }

                if ((_dayIndex1 == 12 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 12 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 12)
                {
                    return (Globals.Players[0].DayBossesDestroyed >= 2 ||
                            (Globals.Players.Count > 1 && (Globals.Players[0].DayBossesDestroyed +
                                                           Globals.Players[1].BossDestroyed >= 2)));
                }

                if ((_dayIndex1 == 13 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 13 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 13)
                {
                    // Only player 0's counter counts here and in quest 14.
                    return (Globals.Players[0].DayPassedAsteroids >= 250);
                }

                if ((_dayIndex1 == 14 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 14 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 14)
                {
                    return (Globals.Players[0].DayPassedEnemyMines >= 8);
                }

                if ((_dayIndex1 == 15 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 15 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 15)
                {
                    // Either player's best bullet combo reaching 32 works, but the destroy combo
                    // of 16 must come from player 0.
                    return ((Globals.Players[0].MaxDayComboBullets >= 32 ||
                             (Globals.Players.Count > 1 && Globals.Players[1].MaxDayComboBullets >= 32)) &&
                            Globals.Players[0].MaxDayComboDestroy >= 16);
                }

                if ((_dayIndex1 == 16 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 16 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 16)
                {
                    // Unlike the earlier branches, an unmet quest here falls through instead of
                    // returning false. In the all-slots mode a later open day slot or the open
                    // week slot can then decide; for an explicit day index no week branch matches
                    // and the method ends with false.
                    if (levelSuccessful)
                    {
                        if (Globals.Players[0].MovementPercentage >= 80f || (Globals.Players.Count > 1 &&
                                                                             Globals.Players[1].MovementPercentage >=
                                                                             80f))
                        {
                            if (reset) Globals.Players[0].LevelSuccessful = false;
                            return true;
                        }
                    }
                }

                if ((_dayIndex1 == 17 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 17 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 17)
                {
                    if (levelSuccessful)
                    {
                        if (Globals.Players[0].LifeEnergyPercentage >= 80f || (Globals.Players.Count > 1 &&
                                                                               Globals.Players[1]
                                                                                   .LifeEnergyPercentage >= 80f))
                        {
                            if (reset) Globals.Players[0].LevelSuccessful = false;
                            return true;
                        }
                    }
                }

                if ((_dayIndex1 == 18 && checkDayIndex == -1 && !Globals.Players[0].DayDone1) ||
                    (_dayIndex2 == 18 && checkDayIndex == -1 && !Globals.Players[0].DayDone2) ||
                    checkDayIndex == 18)
                {
                    if (levelSuccessful)
                    {
                        if (Globals.Players[0].ShootSpeedPercentage >= 80f || (Globals.Players.Count > 1 &&
                                                                               Globals.Players[1]
                                                                                   .ShootSpeedPercentage >= 80f))
                        {
                            if (reset) Globals.Players[0].LevelSuccessful = false;
                            return true;
                        }
                    }
                }
            }

            // In the all-slots mode these week branches are reached only when no daily branch
            // returned; a slot match also needs checkDayIndex at -1.
            if ((_weekIndex == 0 && checkDayIndex == -1 && !Globals.Players[0].WeekDone) ||
                checkWeekIndex == 0)
            {
                // All three weekly boss counters must be above zero.
                return Globals.Players[0].WeekBossDestroyed1 > 0 && Globals.Players[0].WeekBossDestroyed2 > 0 &&
                       Globals.Players[0].WeekBossDestroyed3 > 0;
            }

            if ((_weekIndex == 1 && checkDayIndex == -1 && !Globals.Players[0].WeekDone) ||
                checkWeekIndex == 1)
            {
                return Globals.Players[0].WeekCollectedMetal >= 64;
            }

            if ((_weekIndex == 2 && checkDayIndex == -1 && !Globals.Players[0].WeekDone) ||
                checkWeekIndex == 2)
            {
                return Globals.Players[0].WeekAsteroidsDestroyed >= 666;
            }

            if ((_weekIndex == 3 && checkDayIndex == -1 && !Globals.Players[0].WeekDone) ||
                checkWeekIndex == 3)
            {
                return Globals.Players[0].WeekBoughtShipparts >= 8;
            }

            // Nothing matched, for example when every slot is already claimed.
            return false;
        }


        /// <summary>
        /// Raises in-game alerts, doing nothing in the MenuGame state. At most one quest-ready
        /// alert fires per call, tried in the order slot 1, slot 2, week, and each fires only once
        /// until ResetAlert. Hiscore alerts follow. Quest checks pass reset false so
        /// LevelSuccessful is kept for the real claim.
        /// </summary>
        public void CheckQuestsForInfo(bool fromGame = true)
        {
            if (GameManager.Instance.State != GameManager.States.MenuGame)
            {
                //quests
                if (!Globals.Players[0].DayDone1 && !_day1InfoShown && CheckQuests(_dayIndex1, reset: false))
                {
                    // The second argument identifies the slot: 0 and 1 for the daily slots, 2 for
                    // the week.
                    GameManager.Instance.ShowAlertPanel(-1, 0);
                    _day1InfoShown = true;
                }
                else if (!Globals.Players[0].DayDone2 && !_day2InfoShown && CheckQuests(_dayIndex2, reset: false))
                {
                    GameManager.Instance.ShowAlertPanel(-1, 1);
                    _day2InfoShown = true;
                }
                else if (!Globals.Players[0].WeekDone && !_weekInfoShown && CheckQuests(-1, _weekIndex, reset: false))
                {
                    GameManager.Instance.ShowAlertPanel(-1, 2);
                    _weekInfoShown = true;
                }

                // Near-hiscore alert, only when fromGame is true. Planets is 0-based, so level 1
                // uses Planets[0]. Example: level 3, hiscore 5000, scaled score 4700 leaves 300,
                // under 100 + 3 * 100 = 400, so it fires with code 103. A negative gap, meaning
                // the score is already beaten, also passes.
                if (fromGame && !_localScoreLevelBefore && Globals.LevelIndex > 0 &&
                    Globals.Players[0].Planets[Globals.LevelIndex - 1].Hiscore > 0 &&
                    Globals.Players[0].Planets[Globals.LevelIndex - 1].Hiscore -
                    Globals.Players[0].CurrentScore * Globals.ScoreFactor < 100 + Globals.LevelIndex * 100)
                {
                    GameManager.Instance.ShowAlertPanel(-1, -1, Globals.LevelIndex + 100,
                        Globals.Players[0].Planets[Globals.LevelIndex - 1].Hiscore);
                    _localScoreLevelBefore = true;
                }
                else  if (fromGame && !_localScoreLevelBefore && Globals.GameMode == GameManager.GameModes.Arcade && Globals.PlayerBinary.ArcadeHiscore>0 && Globals.PlayerBinary.ArcadeHiscore-Globals.Players[0].CurrentScore*Globals.ScoreFactor<100)
                {
                    // Arcade variant with a fixed margin of 100 against ArcadeHiscore, sent with
                    // code 101.
                    GameManager.Instance.ShowAlertPanel(-1, -1, 101, Globals.PlayerBinary.ArcadeHiscore);
                    _localScoreLevelBefore = true;
                }

                // Beaten-hiscore alert: the scaled score must exceed a nonzero planet hiscore. The
                // new score is passed truncated to int, with LevelIndex as the code.
                if (!_localScoreLevel && Globals.LevelIndex > 0 &&
                    Globals.Players[0].Planets[Globals.LevelIndex - 1].Hiscore > 0 &&
                    Globals.Players[0].CurrentScore * Globals.ScoreFactor >
                    Globals.Players[0].Planets[Globals.LevelIndex - 1].Hiscore)
                {
                    GameManager.Instance.ShowAlertPanel(-1, -1, Globals.LevelIndex,
                        (int) (Globals.Players[0].CurrentScore * Globals.ScoreFactor));
                    _localScoreLevel = true;
                }
                else if (!_localScoreLevel && Globals.GameMode == GameManager.GameModes.Arcade && Globals.PlayerBinary.ArcadeHiscore>0 && Globals.Players[0].CurrentScore*Globals.ScoreFactor>Globals.PlayerBinary.ArcadeHiscore)
                {
                    // The arcade case also passes LevelIndex as the code.
                    GameManager.Instance.ShowAlertPanel(-1, -1, Globals.LevelIndex,(int) (Globals.Players[0].CurrentScore * Globals.ScoreFactor));
                    _localScoreLevel = true;
                }
            }
        }


        /// <summary>
        /// Refreshes each slot's color and image and the claim button. The button is switched off
        /// first and any claimable slot switches it back on, so it stays off only when nothing can
        /// be claimed. The checks pass reset false, so redrawing never clears LevelSuccessful.
        /// </summary>
        private void UpdateButton()
        {
            ButtonQuestEnabled(false);
            if (Globals.Players[0].DayDone1)
            {
                // Claimed: dimmed text with the slot image shown.
                QuestOfDay1.color = ColorDoneQuest;
                QuestOfDay1Image.gameObject.SetActive(true);
            }
            else
            {
                if (CheckQuests(_dayIndex1, reset: false))
                {
                    // Met but not yet claimed: yellow text, and the button becomes available.
                    QuestOfDay1.color = Color.yellow;
                    QuestOfDay1Image.gameObject.SetActive(false);
                    ButtonQuestEnabled(true);
                }
                else
                {
                    QuestOfDay1.color = Color.gray;
                    QuestOfDay1Image.gameObject.SetActive(false);
                }
            }

            if (Globals.Players[0].DayDone2)
            {
                QuestOfDay2.color = ColorDoneQuest;
                QuestOfDay2Image.gameObject.SetActive(true);
            }
            else
            {
                if (CheckQuests(_dayIndex2, reset: false))
                {
                    QuestOfDay2.color = Color.yellow;
                    ButtonQuestEnabled(true);
                    QuestOfDay2Image.gameObject.SetActive(false);
                }
                else
                {
                    QuestOfDay2.color = Color.gray;
                    QuestOfDay2Image.gameObject.SetActive(false);
                }
            }

            if (Globals.Players[0].WeekDone)
            {
                QuestOfWeek.color = ColorDoneQuest;
                QuestOfWeekImage.gameObject.SetActive(true);
            }
            else
            {
                if (CheckQuests(-1, _weekIndex, reset: false))
                {
                    QuestOfWeek.color = Color.yellow;
                    ButtonQuestEnabled(true);
                    QuestOfWeekImage.gameObject.SetActive(false);
                }
                else
                {
                    QuestOfWeek.color = Color.gray;
                    QuestOfWeekImage.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Switches the Button component on or off and styles it. When on, it blinks and shows the
        /// claim text in green; each call with true restarts the blinking. When off, it shows
        /// _AllDone only if all three slots are claimed, otherwise _LetsDoThis, with the same dim
        /// color either way. Each color is also written to BlinkUI's originalColor.
        /// </summary>
        private void ButtonQuestEnabled(bool isEnabled)
        {
            ButtonQuest.enabled = isEnabled;
            if (ButtonQuest.enabled)
            {
                ButtonQuest.GetComponent<BlinkUI>().StartBlinking(5);
                ButtonQuest.GetComponentInChildren<Text>().text =GUITranslator.Instance.GetLocalisedText("_QuestClickAward");
                ButtonQuest.image.color = Color.green;
                ButtonQuest.GetComponent<BlinkUI>().originalColor = Color.green;
            }
            else
            { 
                if (Globals.Players[0].DayDone1 && Globals.Players[0].DayDone2 && Globals.Players[0].WeekDone)
                {
                    ButtonQuest.GetComponentInChildren<Text>().text = GUITranslator.Instance.GetLocalisedText("_AllDone");
                    ButtonQuest.image.color = new Color(0.4f,0.2f,0.2f,0.4f);
                    ButtonQuest.GetComponent<BlinkUI>().originalColor = new Color(0.4f,0.2f,0.2f,0.4f);
                }
                else
                {
                    ButtonQuest.GetComponentInChildren<Text>().text = GUITranslator.Instance.GetLocalisedText("_LetsDoThis");
                    ButtonQuest.image.color = new Color(0.4f,0.2f,0.2f,0.4f);
                    ButtonQuest.GetComponent<BlinkUI>().originalColor = new Color(0.4f,0.2f,0.2f,0.4f);
                }
            }
        }
        

        /// <summary>
        /// Claims one quest, pays its award, marks it done with its date or week and saves, then
        /// shows the solved panel. The fanfare plays and the panel opens even when nothing is
        /// claimable, in which case both texts stay empty.
        /// </summary>
        public void ResolveQuestOfTheDay()
        {
            MusicPlayerManager.instance.PlayMusic(MusicPlayerManager.instance.FanfareQuest,true);
            string questText="";
            string awardText="";
            // The first slot is tested without reset, so an unmet or done first slot leaves
            // LevelSuccessful for the second slot. Only one quest is resolved per call. UpdateButton
            // re-enables the button if another quest is still claimable.
            if (!Globals.Players[0].DayDone1 && CheckQuests(_dayIndex1, reset: false))
            {
                // The second call, now with reset true, clears LevelSuccessful for level-end
                // quests once the claim is confirmed.
                CheckQuests(_dayIndex1);
                questText = DayQuests[_dayIndex1];
                // The award is added to player resources before the done flag and SaveGame, so a
                // single save stores both.
                awardText = GetDayAward(_dayIndex1);
                Globals.Players[0].DayDone1 = true;
                // Only the date part is stored.
                Globals.Players[0].DayDone1Date = DateTime.Now.Date;
                Globals.SaveGame();
            }
            else if (!Globals.Players[0].DayDone2 && CheckQuests(_dayIndex2, reset: false))
            {
                CheckQuests(_dayIndex2);
                questText = DayQuests[_dayIndex2];
                awardText = GetDayAward(_dayIndex2);
                Globals.Players[0].DayDone2 = true;
                Globals.Players[0].DayDone2Date = DateTime.Now.Date;
                Globals.SaveGame();
            }
            else if (CheckQuests(-1, _weekIndex) && !Globals.Players[0].WeekDone)
            {
                questText = WeekQuests[_weekIndex];
                awardText = GetWeekAward(_weekIndex);
                Globals.Players[0].WeekDone = true;
                // Stores the week number from Globals.GetWeek alongside the flag.
                Globals.Players[0].WeekIndexDone = Globals.GetWeek();
                Globals.SaveGame();
            }

            // The result is discarded; with reset true, this call may clear LevelSuccessful if the
            // open slot it reaches is a level-end quest.
            CheckQuests();
            Globals.SolvedQuestPanel.SetActive(true);
            SolvedQuest.text = GUITranslator.Instance.GetLocalisedText(questText);
            SolvedAward.text = awardText;
            UpdateButton();
            // Runs after the solved counters were incremented by the award methods.
            AchievmentsTrophiesHelper.CheckUnlock();
        }

        /// <summary>
        /// Counts a solved weekly quest and adds fixed resources: 10 each of metal and plasma, and
        /// 5 each of the other three. The returned text repeats these amounts as literals, so any
        /// change must be made in both places.
        /// </summary>
        private string GetWeekAward(int weekIndex)
        {
            Globals.Players[0].QuestsWeekSolved++;
            Globals.Players[0].Metal += 10;
            Globals.Players[0].Plasma += 10;
            Globals.Players[0].Titanium += 5;
            Globals.Players[0].Admantium += 5;
            Globals.Players[0].Iridium += 5;
            return GUITranslator.Instance.GetLocalisedText("_YouGet")+":\n"+GUITranslator.Instance.GetLocalisedText("_Metal")+": 10\n"+GUITranslator.Instance.GetLocalisedText("_Plasma")+": 10\n"+GUITranslator.Instance.GetLocalisedText("_Titanium")+": 5\n"+GUITranslator.Instance.GetLocalisedText("_Admantium")+": 5\n"+GUITranslator.Instance.GetLocalisedText("_Iridium")+": 5\n";
        }

        /// <summary>
        /// Daily counterpart: 5 each of metal and plasma and 2 each of the rest, again with the
        /// amounts written out in the text.
        /// </summary>
        private string GetDayAward(int index)
        {
            Globals.Players[0].QuestsDaySolved++;
            Globals.Players[0].Metal += 5;
            Globals.Players[0].Plasma += 5;
            Globals.Players[0].Titanium += 2;
            Globals.Players[0].Admantium += 2;
            Globals.Players[0].Iridium += 2;
            return GUITranslator.Instance.GetLocalisedText("_YouGet")+":\n"+GUITranslator.Instance.GetLocalisedText("_Metal")+": 5\n"+GUITranslator.Instance.GetLocalisedText("_Plasma")+": 5\n"+GUITranslator.Instance.GetLocalisedText("_Titanium")+": 2\n"+GUITranslator.Instance.GetLocalisedText("_Admantium")+": 2\n"+GUITranslator.Instance.GetLocalisedText("_Iridium")+": 2\n";
        }

        /// <summary>
        /// Re-arms every once-per-session alert in CheckQuestsForInfo.
        /// </summary>
        internal void ResetAlert()
        {
            _day1InfoShown = false;
            _day2InfoShown = false;
            _weekInfoShown = false;
            _localScoreLevelBefore = false;
            _localScoreLevel = false;
        }

        /// <summary>
        /// Returns the raw key, not localized text: 0 gives slot 1, 1 gives slot 2, and any other
        /// value gives the week quest.
        /// </summary>
        internal string GetQuestText(int index)
        {
            if (index == 0) return DayQuests[_dayIndex1];
            if (index == 1) return DayQuests[_dayIndex2];
            return WeekQuests[_weekIndex];

        }
    }
}
