/*
 * Holds game state shared across screens: level progress saved to a one-line text file, per-level
 * gameplay flags and counters, and volume settings. LoadData and SaveData read and write only
 * HighestUnlockedLevel. SetStartOfLevelState resets the per-level fields before a level begins.
 */
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using System;
using System.IO;

namespace Microbial
{
    public class GameStateComponent : FrameworkComponent
    {
        const string SAVE_FILE = "SaveData.txt";
        
        public int HighestUnlockedLevel = 1;

        public int CurrentLevel = 1;
        
        public bool ReceptorDocked;
        
        public int RedProteins;
        public bool PlayerKilled;
        public bool PolypToggleState;

        public bool TumorMultiplicationHandled;
        public float TumorMultiplyPeriod;
        public float TumorMultiplyTimer;

        public Matrix PolypPulsationTransform = Matrix.Identity;
        public float ClosestVirusDistance = float.MaxValue;
        
        public bool StoryPopupShown;

        public float MovementSoundVolume = 0.1f;
        public float MusicMasterVolume = 1.0f;
        public float SoundMasterVolume = 1.0f;

        public GameStateComponent() { }

        public void LoadData()
        {
            string savePath = GetSavePath();

            // A missing file leaves HighestUnlockedLevel at its current value, which is 1 on a new
            // instance.
            if (File.Exists(savePath))
            {
                StreamReader sr = new StreamReader(savePath);
                string highestUnlockedLevel = sr.ReadLine();

                // An empty file makes ReadLine return null, and text such as "abc" fails to parse;
                // both cases fall back to level 1.
                try
                {
                    HighestUnlockedLevel = int.Parse(highestUnlockedLevel);
                }
                catch
                {
                    HighestUnlockedLevel = 1;
                }

                sr.Close();
            }
        }

        public void SaveData()
        {
            string savePath = GetSavePath();

            // An existing file is deleted and then rewritten. When no file exists, its folder may
            // be missing too, so the folder is created first.
            if (File.Exists(savePath))
            {
                File.Delete(savePath);
            }
            else
            {
                string directoryPath = Path.GetDirectoryName(savePath);
                Directory.CreateDirectory(directoryPath);
            }

            StreamWriter sw = new StreamWriter(savePath);
            sw.WriteLine(HighestUnlockedLevel);
            sw.Close();
        }

        public void SetStartOfLevelState()
        {
            // Only per-level fields are reset here; HighestUnlockedLevel, CurrentLevel, the
            // volumes, StoryPopupShown, TumorMultiplicationHandled and PolypPulsationTransform
            // keep their values.
            RedProteins = 0;
            ReceptorDocked = false;
            PlayerKilled = false;
            PolypToggleState = false;
            ClosestVirusDistance = float.MaxValue;
            TumorMultiplyPeriod = 2f;
            TumorMultiplyTimer = 0f;
        }

        /// <summary>
        /// Builds the path under the user's documents folder (the home folder on Linux, where
        /// Personal is ~/Documents, or "" while that folder is missing).
        /// </summary>
        private string GetSavePath()
        {
            string documentsDirectory = Environment.GetFolderPath(OperatingSystem.IsWindows() ? Environment.SpecialFolder.Personal : Environment.SpecialFolder.UserProfile);
            // Gives <documents>/SavedGames/Microbial/Microbial/Player1/SaveData.txt.
            documentsDirectory = Path.Combine(documentsDirectory, "SavedGames", "Microbial", "Microbial", "Player1", SAVE_FILE);

            return documentsDirectory;
        }
    }
}
