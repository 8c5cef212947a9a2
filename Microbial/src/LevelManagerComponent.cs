/*
 * Lists the level XML files in Content/Levels once at construction, sorted so each index maps to a
 * fixed file, and keeps a parallel array of 40 titles. UpdateLevelFiles copies XML files from the
 * project's source level folder over those in Content/Levels. This class fills LevelPaths only in
 * its constructor, so a file first added by a later UpdateLevelFiles call is not listed until a
 * new instance is built.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.IO;
using TalneTix.GameFramework;

namespace Microbial
{
    public class LevelManagerComponent : FrameworkComponent
    {
        /// <summary>
        /// Entries keep the "Content/Levels/" prefix returned by Directory.GetFiles, so they
        /// resolve against the current working directory.
        /// </summary>
        public List<string> LevelPaths;
        public string[] LevelTitles;

        /// <summary>
        /// Directory.GetFiles throws DirectoryNotFoundException when Content/Levels is absent from
        /// the working directory, so construction fails in that case.
        /// </summary>
        public LevelManagerComponent()
        {
            // Directory.GetFiles gives no guaranteed order, so the paths are sorted by name to map
            // level index to file.
            string[] levelFiles = Directory.GetFiles("Content/Levels/", "*.xml");
            LevelPaths = new List<string>(levelFiles);
            // Ordinal order compares character codes, so "Level10.xml" sorts before "Level2.xml"
            // because '1' precedes '2'; file names must sort in the intended level order.
            LevelPaths.Sort(System.StringComparer.Ordinal);

            // Titles are matched to levels by index; a level index past 39 has no title.
            LevelTitles = new string[]
            {
                "Level 1: Cells Love the Receptor",
                "Level 2: Red Proteins Dissolve Things",
                "Level 3: It's OK to be a Hoarder",
                "Level 4: Keep it Steady",
                "Level 5: Keep it Steadier",
                "Level 6: The Seeker Virus",
                "Level 7: Protected Goods",
                "Level 8: Arkanoid",
                "Level 9: Ambush",
                "Level 10: Pachinko",
                "Level 11: Concentric",
                "Level 12: Protein Penitentiary",
                "Level 13: Arkanoid For Reals",
                "Level 14: Polyps and Yellow Protein",
                "Level 15: Toggle That Shit",
                "Level 16: Release the Prisoners",
                "Level 17: Supplies Are Limited",
                "Level 18: Entrapment",
                "Level 19: Entrapment Plus",
                "Level 20: Trap 'em on the Rails",
                "Level 21: A Race",
                "Level 22: Keep Them in Their Place",
                "Level 23: Viruses Hate Orange Polyps",
                "Level 24: None Shall Pass",
                "Level 25: Lily Pads and Piranhas",
                "Level 26: Swarm",
                "Level 27: The Easy Version",
                "Level 28: Arbitrary Mood Change",
                "Level 29: Your Brain Needs a Break",
                "Level 30: My Brain Needs a Break",
                "Level 31: Stay on the Path",
                "Level 32: Minecraft",
                "Level 33: Minecraft in a Hurry",
                "Level 34: Viruses and Green Cells",
                "Level 35: Putting America's Viruses Back to Work",
                "Level 36: Hole in One",
                "Level 37: Door Number Three",
                "Level 38: Marble Maze",
                "Level 39: Run Forrest Run",
                "Level 40: The Tumor",
            };
        }

        /// <summary>
        /// Copies level XML files from the project's source Content/Levels folder (relative to the
        /// output folder) into the relative Content/Levels folder, overwriting existing files.
        /// </summary>
        public void UpdateLevelFiles()
        {
            // This relative path is also resolved against the working directory, and GetFiles
            // throws when that folder does not exist.
            string[] files = Directory.GetFiles(
                "../../../Content/Levels",
                "*.xml");

            foreach (string file in files)
            {
                string filename = Path.GetFileName(file);
                // Passing true overwrites same-named files, but File.Copy still throws if
                // Content/Levels itself is missing.
                File.Copy(file, "Content/Levels/" + filename, true);
            }
        }
    }
}
