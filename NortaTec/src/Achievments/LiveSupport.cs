/*
 * Reports achievements and leaderboard scores to XNA GamerServices for the first signed-in gamer,
 * based on saved level scores. TrackAchievments loads the save and awards a "World N" achievement
 * for each world whose levels all score at least 5. CollectScore sums the level scores above 5 and
 * writes the total to the leaderboard depending on Common.leaderBoardTime. Awards and leaderboard
 * writes are skipped in trial mode. Awards are requested asynchronously, and the completion
 * callback does nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace NortaTec.Achievments
{
	public static class LiveSupport
	{
		/// <summary>
		/// Achievement keys passed to AwardAchivement; the world keys match the string
		/// TrackAchievments builds, so k=0 yields "World 1".
		/// </summary>
		public static string LOLLIPOPS_15 = "15 lollipops";
		public static string LOLLIPOPS_40 = "40 lollipops";
		public static string LOLLIPOPS_80 = "80 lollipops";
		public static string LOLLIPOPS_160 = "160 lollipops";
		public static string LOLLIPOPS_240 = "240 lollipops";
		public static string LOLLIPOPS_ALL = "All lollipops";
		public static string WORLD_ONE = "World 1";
		public static string WORLD_TWO = "World 2";
		public static string WORLD_THREE = "World 3";
		public static string WORLD_FOUR = "World 4";
		public static string WORLD_FIVE = "World 5";

		/// <summary>
		/// Requests the award again on every call once Common.starsCollected is 15 or more.
		/// </summary>
		public static void TryToReportACHIEVMENT15()
		{
			if (Common.starsCollected >= 15)
			AwardAchivement(LOLLIPOPS_15);
		}

		/// <summary>
		/// Completion callback for BeginAwardAchievement; it never reads the result.
		/// </summary>
		public static void ProcessAchievementAwarded(IAsyncResult result)
		{				
		}

		public static void TrackAchievments()
        {
            SavaGameData sgd = Common.DoLoadGame();
            bool congratulation = false;
            // Scores are one flat array indexed world*MAX_LEVELS+level, so world k=1, level i=3
            // reads scores[MAX_LEVELS+3].
            for (int k = 0; k < Common.MAX_WORLD; k++)
            {
                // Reset for each world; any level scoring below 5 clears it and stops scanning
                // that world.
                congratulation = true;
                for (int i = 0; i < Common.MAX_LEVELS; i++)
                {
                    if (sgd.scores[k * Common.MAX_LEVELS + i] < 5)
                    {
                        congratulation = false;
                        break;
                    }
                }

                if (congratulation == true)
                {
                    AwardAchivement(String.Format("World {0}", k + 1));
                }
            }
		}

		public static void WriteToLeaderBoard(int score)
		{
			// In trial mode nothing is written.
			if (!Guide.IsTrialMode)
			{
                SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];
                LeaderboardWriter leaderboardWriter = gamer.LeaderboardWriter;
                // Sets the rating of the lifetime best-score entry to the summed score and marks
                // the Outcome column as a win.
                LeaderboardEntry entry = leaderboardWriter.GetLeaderboard(LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime));
                entry.Rating = score;
                entry.Columns.SetValue("Outcome", LeaderboardOutcome.Win);
			}
		}

		public static void CollectScore()
		{
            SavaGameData sgd = Common.DoLoadGame();
            int starsAll = 0;
            for (int k = 0; k < Common.MAX_WORLD; k++)
            {
                for (int i = 0; i < Common.MAX_LEVELS; i++)
                {
                    // Only scores strictly above 5 are added, so levels scoring 4, 5 and 7
                    // contribute 7 in total.
                    if (sgd.scores[k * Common.MAX_LEVELS + i] > 5)
                    {
                        starsAll += sgd.scores[k * Common.MAX_LEVELS + i];
                    }
                }
            }

			// Above 300000 the score is written and the timer reset to 0; a negative timer writes
			// on every call without a reset; from 0 to 300000 nothing is written.
			if (Common.leaderBoardTime > 300 * 1000)
			{
				WriteToLeaderBoard(starsAll);
				Common.leaderBoardTime = 0;
			}
			else if (Common.leaderBoardTime < 0)
			{
				WriteToLeaderBoard(starsAll);
			}
		}

		/// <summary>
		/// Uses the gamer at index 0; the state object is handed to ProcessAchievementAwarded,
		/// which ignores it.
		/// </summary>
		public static void AwardAchivement(string key)
		{
            int indexOfPlayer = 0;
			Object state = new Object();
            SignedInGamer player = Gamer.SignedInGamers[indexOfPlayer];
			if (Guide.IsTrialMode)
			{
				return;
			}

			player.BeginAwardAchievement(key,ProcessAchievementAwarded,state);
		}

		/// <summary>
		/// Returns the achievement list of the gamer at index 0 synchronously.
		/// </summary>
		public static AchievementCollection GetAchievments()
		{
            int indexOfPlayer = 0;
			Object state = new Object();
            SignedInGamer player = Gamer.SignedInGamers[indexOfPlayer];
            return player.GetAchievements();
		}
	}
}
