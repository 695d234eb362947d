/*
 * Holds global game state and shared helpers. These are state flags and world/level counters, a
 * save file kept as XML in isolated storage, conversion between pixels and simulation units at 100
 * pixels per unit, and one shared Random. Each saver that edits progress first calls DoLoadGame.
 * It then reopens savegame.sav with FileMode.Create, which truncates the file, and writes the
 * edited data back. After a successful write it clears valid, so the next load reads the file
 * instead of the cache. Progress lives in flat arrays indexed world * MAX_LEVELS + level.
 */
using Microsoft.Xna.Framework;
using System;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using System.Collections.Generic;
namespace NortaTec
{
	public static class Common
	{

		/// <summary>
		/// Playing starts at 1, so Paused is 2 and GameOver 3; a zero value has no named member.
		/// </summary>
		public enum GameState
		{
			Playing = 1,
			Paused,
			GameOver,
		}

		public static Common.GameState GameNodeState;

        public static bool playerMP3 = false;

        public static int VERSION_NUMBER=1;

		public static string SCREEN_NAME;

        public static ushort showLevel=0;

        public static float leaderBoardTime=-5;

        public static int UNLOCKWORLDSTARS = 40;

		public static Vector2 levelDisplacement;

		public static bool isBuyScreenShown = false;

        public static bool fromachievmentorleader = false;

        public static int starsCollected = 0;

        public static int MAX_WORLD = 5;

        public static int MAX_LEVELS = 24;

        public static int CURRENT_WORLD=0;

        public static int UNLOCKED_WORLDS = 0;

		public static int CURRENT_LEVEL = -1;

		private static float _displayUnitsToSimUnitsRatio = 100; //by default, 100 pixels in display units = 1 meter in simulation units

        /// <summary>
        /// Static initializers run in textual order, so this reads the ratio declared above and
        /// holds 0.01. ToSimUnits multiplies by it.
        /// </summary>
        private static float _simUnitsToDisplayUnitsRatio = (1.0f / _displayUnitsToSimUnitsRatio);
        /// <summary>
        /// Overwrites the save with defaults whether or not one exists: nothing opened and score
        /// slot 0 set to 1, the value the savers write into a slot they open.
        /// </summary>
        public static void DoReset()
        {
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream isoStream = isolatedStorage.OpenFile("savegame.sav", FileMode.Create))
                {
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SavaGameData));

                        SavaGameData newData;
                        newData = default(SavaGameData);

                        newData.openedWorlds = 0;
                        newData.unlockedLevels = 0;
                        // Both arrays hold MAX_LEVELS * MAX_WORLD = 120 entries, one per level
                        // across all worlds.
                        newData.starsCollected = new int[MAX_LEVELS * MAX_WORLD];
                        newData.scores = new int[MAX_WORLD * MAX_LEVELS];
                        newData.scores [0] = 1;
                        newData.musicOn = 1;
                        newData.touchOn = 1;
                        newData.creditsScore = 0;
                        UNLOCKED_WORLDS = newData.openedWorlds;
                        serializer.Serialize(isoStream, newData);
                        
                        isoStream.Close();
                        isoStream.Dispose();
                        // Makes the next DoLoadGame reread the file rather than return the cached
                        // copy.
                        valid = false;
                    }
                    catch (Exception e)
                    {
                        String error=e.ToString();
                    }

                }
            }
        }

        /// <summary>
        /// Writes the default save only on first run; if savegame.sav already exists it returns
        /// without touching it. Unlike DoReset, it leaves creditsScore at its default.
        /// </summary>
        public static void DoSaveGame()
        {
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isolatedStorage.FileExists("savegame.sav"))
                    return;

                using (IsolatedStorageFileStream isoStream = isolatedStorage.OpenFile("savegame.sav", FileMode.Create))
                {
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SavaGameData));

                        SavaGameData newData;
                        newData = default(SavaGameData);

                        newData.openedWorlds = 0;
                        newData.unlockedLevels = 0;
                        newData.starsCollected = new int[MAX_WORLD * MAX_LEVELS];
                        newData.scores = new int[MAX_WORLD * MAX_LEVELS];
                        newData.scores [0] = 1;
                        newData.musicOn = 1;
                        newData.touchOn = 1;

                        UNLOCKED_WORLDS = newData.openedWorlds;

                        serializer.Serialize(isoStream, newData);
                        isoStream.Close();
                        isoStream.Dispose();
                        valid = false;
                    }
                    catch (Exception e)
                    {
                        String error = e.ToString();
                    }
                }
                isolatedStorage.Dispose();
            }
        }


        /// <summary>
        /// With open set, writes 1 into the current world's slot for level when that slot is inside
        /// the table; with open false nothing happens. Example: world 1, level 3 gives index 1 * 24
        /// + 3 = 27.
        /// </summary>
        public static void DoSaveGame(int level,bool open)
        {
            if (open)
            {
				// Loaded before the file is opened with FileMode.Create, because Create truncates
				// it and a later read would find no data.
				SavaGameData lastData = DoLoadGame();
                using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream isoStream = isolatedStorage.OpenFile("savegame.sav", FileMode.Create))
                    {
                        try
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(SavaGameData));

                            // Keeps the last level of the last world from indexing past the 120
                            // entries.
                            if (CURRENT_WORLD * MAX_LEVELS + level < MAX_WORLD * MAX_LEVELS)
                            {
								// Only a slot at zero or below is changed, so an existing score is
								// never replaced by 1.
								if (lastData.scores[CURRENT_WORLD * MAX_LEVELS + level] <= 0)
                                {
                                    if (Guide.IsTrialMode)
                                    {
                                        if (CURRENT_WORLD * MAX_LEVELS + level == 8)
                                        {
											lastData.scores[CURRENT_WORLD * MAX_LEVELS + level] = 1;
                                        }
                                        else
                                        {
											lastData.scores[CURRENT_WORLD * MAX_LEVELS + level] = 1;
                                        }
                                    }
                                    else
                                    {
										lastData.scores[CURRENT_WORLD * MAX_LEVELS + level] = 1;
                                    }
                                }
                            }



                            serializer.Serialize(isoStream, lastData);
                            isoStream.Close();
                      
                            isolatedStorage.Dispose();
                            valid = false;
                        }
                        catch (Exception e)
                        {
                            String error = e.ToString();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// level is 1-based here. World 0, level 5 stores stars and score at index 4, then sets
        /// slot 5 to 1 if it is still zero or below. For world 4, level 24, the next index is 120,
        /// which fails the range check.
        /// </summary>
        public static void DoSaveGame(int level,int stars,int score)
        {
            SavaGameData lastData = DoLoadGame();
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream isoStream = isolatedStorage.OpenFile("savegame.sav", FileMode.Create))
                {
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SavaGameData));

                        lastData.starsCollected[CURRENT_WORLD * MAX_LEVELS + level-1] = stars;
                        // The new score replaces the stored one whether or not it is higher.
                        lastData.scores[CURRENT_WORLD * MAX_LEVELS +level-1] = score;
						if (CURRENT_WORLD * MAX_LEVELS + level < MAX_WORLD * MAX_LEVELS &&
						    lastData.scores[CURRENT_WORLD * MAX_LEVELS + level] <= 0)
                        {
                            // In trial mode the slot at index 8 is not set here.
                            if (Guide.IsTrialMode)
                            {
                                if (CURRENT_WORLD * MAX_LEVELS + level != 8)
                                {
									lastData.scores[CURRENT_WORLD * MAX_LEVELS + level] = 1;
                                }
                            }
                            else
                            {
								lastData.scores[CURRENT_WORLD * MAX_LEVELS + level] = 1;
                            }
                        }

                        serializer.Serialize(isoStream, lastData);
                        isoStream.Close();
                        isoStream.Dispose();
                        isolatedStorage.Dispose();
                        valid = false;
                    }
                    catch (Exception e)
                    {
                        String error = e.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Option 1 sets musicOn and option 2 sets touchOn. Option 3 raises creditsScore only to a
        /// higher value: 5 replaces 3, but 2 does not. Any other option rewrites the data
        /// unchanged.
        /// </summary>
        public static void DoSaveGameOptions(int option,int enabled)
        {
			SavaGameData lastData = DoLoadGame();
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream isoStream = isolatedStorage.OpenFile("savegame.sav", FileMode.Create))
                {
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SavaGameData));
                        if(option==1)
							lastData.musicOn = enabled;
						else if(option==2)
						    lastData.touchOn = enabled;
					    else if (option == 3)
					    {
							if (lastData.creditsScore < enabled)
								lastData.creditsScore = enabled;
					    }
							

                        serializer.Serialize(isoStream, lastData);
                        isoStream.Close();
                        isolatedStorage.Dispose();
                        valid = false;
                    }
                    catch (Exception e)
                    {
                        String error = e.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Records world as the opened count and sets slot world * 24 to 1; world must be below
        /// MAX_WORLD for that slot to exist.
        /// </summary>
        public static void DoSaveOpenWorldGame(int world)
        {
			SavaGameData lastData = DoLoadGame();
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream isoStream = isolatedStorage.OpenFile("savegame.sav", FileMode.Create))
                {
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(SavaGameData));
						lastData.openedWorlds = world;
                        UNLOCKED_WORLDS = lastData.openedWorlds;
						lastData.scores[UNLOCKED_WORLDS*MAX_LEVELS] = 1;
                        serializer.Serialize(isoStream, lastData);
                        isoStream.Close();
                        isolatedStorage.Dispose();
                        valid = false;
                    }
                    catch (Exception e)
                    {
                        String error = e.ToString();
                    }
                }
            }
        }

		/// <summary>
		/// True after a successful load and false after each successful save, so DoLoadGame reads
		/// the file only when the cache may be out of date.
		/// </summary>
		static bool valid = false;
		public static SavaGameData savedGameTEMP;
		/// <summary>
		/// Returns the cached copy while valid is true. Otherwise it opens savegame.sav with
		/// FileMode.Open, so the file must already exist, as DoSaveGame() ensures on first run.
		/// </summary>
		public static SavaGameData DoLoadGame()
        {
			
			if (!valid)
			{
				SavaGameData loadedData;
				loadedData = default(SavaGameData);
				using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
				{
					using (IsolatedStorageFileStream isoStream = isolatedStorage.OpenFile("savegame.sav", FileMode.Open))
					{
						try
						{
							XmlSerializer serializer = new XmlSerializer(typeof(SavaGameData));
							loadedData = (SavaGameData)serializer.Deserialize(isoStream);

							// Recomputes the global star total over all 120 slots plus
							// creditsScore.
							starsCollected = 0;
							for (int j = 0; j < MAX_WORLD; j++)
								for (int i = 0; i < MAX_LEVELS; i++)
							         starsCollected += loadedData.starsCollected[j * MAX_LEVELS + i];
							starsCollected +=loadedData.creditsScore;
							UNLOCKED_WORLDS = loadedData.openedWorlds;
							savedGameTEMP = loadedData;

							isoStream.Close();
							isolatedStorage.Dispose();
							valid = true;
						}
						catch (Exception)
						{
							String caption = "Save Error";
							String message = "Please contact support \"support@game-studio.example\" or reset game settings in \"Options menu\"";
							List<string> options = new List<string>();
							options.Add("OK");
							Guide.BeginShowMessageBox(caption, message, options, 0, MessageBoxIcon.Alert, (IAsyncResult asyncResult) =>
							                          {
								
							}, null);
						}
					}
				}
				return loadedData;
			}
			return savedGameTEMP;
        }

		/// <summary>
		/// Callback for a message box: button 0 opens the Marketplace for player one. Either way,
		/// the buy flag is cleared and a paused game window is unpaused.
		/// </summary>
		public static void PromptPurchase(IAsyncResult ar)
		{
			int? result = Guide.EndShowMessageBox(ar);
			if (result.HasValue && result == 0)
			{
				// Player selected to go to the Marketplace.
				Guide.ShowMarketplace(PlayerIndex.One);
			}
			isBuyScreenShown = false;
			// If the window stack yields no game node, the unpause is skipped.
			GameNode gameNode = (GameNode)EngineManager.windowStack.GetGameNodeWindow;

			if (gameNode != null && gameNode.state == GameState.Paused)
				gameNode.TogglePause();
			
		}
			/// <summary>
		/// Converts a display unit to a simulation unit.
		/// </summary>
		/// <param name="displayUnits">The display units.</param>
		/// <returns>display units as simulation units</returns>
		public static float ToSimUnits(float displayUnits)
		{
			// 240 pixels become 2.4 units; the int and vector overloads scale the same way.
			return displayUnits * _simUnitsToDisplayUnitsRatio;
		}
		
		//overload ToSimUnits
		public static float ToSimUnits(int displayUnits)
		{
			return displayUnits * _simUnitsToDisplayUnitsRatio;
		}
		
		//vector overload
		public static Vector2 ToSimUnits(Vector2 displayUnits)
		{
			return displayUnits * _simUnitsToDisplayUnitsRatio;
		}
		//vector3 overload
		public static Vector3 ToSimUnits(Vector3 displayUnits)
		{
			return displayUnits * _simUnitsToDisplayUnitsRatio;
		}

		/// <summary>
		/// Converts a simulation unit to a display unit.
		/// </summary>
		/// <param name="simUnits">The simulation units.</param>
		/// <returns>simulation units as display units</returns>
		public static float ToDisplayUnits(float simUnits)
		{
			// Multiplies by 100, so 2.4 units become 240 pixels.
			return simUnits * _displayUnitsToSimUnitsRatio;
		}
		
		//vector overload
		public static Vector2 ToDisplayUnits(Vector2 simUnits)
		{
			return simUnits * _displayUnitsToSimUnitsRatio;
		}
		
		//vector3 overload
		public static Vector3 ToDisplayUnits(Vector3 simUnits)
		{
			return simUnits * _displayUnitsToSimUnitsRatio;
		}
		
		//int overload
		public static float ToDisplayUnits(int simUnits)
		{
			return simUnits * _displayUnitsToSimUnitsRatio;
		}

        /// <summary>
		/// Generate a random float within a specified range
		/// </summary>
		/// <param name="min">Minimun desired value</param>
		/// <param name="max">Maximum desired value</param>
		/// <returns>Random float between min and max</returns>
		public static float RandomBetween(float min, float max)
		{
			// NextDouble lies in [0, 1), so the result lies in [min, max); with min 2, max 5 and a
			// draw of 0.5 it is 3.5.
			return min + (float)random.NextDouble() * (max - min);
		}

        #region Random number generator
		/// <summary>
		/// A single random number generator to use for all your random number generation
		/// needs. 
		/// 
		/// Multiple instances of System.Random can create identical sequences when
		/// initialized at close to the same time and create sequences with less than
		///  ideal randomness properties. If you need random numbers, use this class.
		/// </summary>
		public static Random Random { get { return random; } }
		/// <summary>
		/// A single source of random number within the class Random
		/// </summary>
		private static Random random = new Random();
		#endregion
    }
}
