/*
 * Checks data handling that needs no running game: how part names split into a name and flags, how
 * a lighting file overrides only some existing light settings, how progress is saved and read
 * back, and how level files are found and ordered. The save tests use WithHome to point HOME at a
 * fresh temporary folder and restore it afterwards. The level test switches the current directory
 * and restores it, because LevelManagerComponent reads Content/Levels relative to that directory.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;
using Xunit;

namespace Microbial.Tests
{
    /// <summary>Data files and saved progress; no game needed.</summary>
    public class DataTests
    {
        /// <summary>
        /// Capital W and O in the segment after the first dot set the flags in either order.
        /// Lowercase letters set nothing, a trailing number segment is dropped from the name, and a
        /// name with four segments is kept whole.
        /// </summary>
        [Theory]
        [InlineData( "Polyp.WO.3", "Polyp", true, true )]
        [InlineData( "Polyp.OW", "Polyp", true, true )]
        [InlineData( "Polyp.O", "Polyp", false, true )]
        [InlineData( "Polyp.wo", "Polyp", false, false )]
        [InlineData( "GrayWall.2", "GrayWall", false, false )]
        [InlineData( "Receptor", "Receptor", false, false )]
        [InlineData( "a.b.c.d", "a.b.c.d", false, false )]
        public void PartNamesCarryFlags( string text, string name, bool weldable, bool open )
        {
            // The scene loader parses every part into one reused instance.
            var settings = new PartSettings( "Earlier.WO.1" );
            // The instance starts out weldable and open, so a plain name such as Receptor proves
            // that Parse clears both flags instead of keeping the earlier part's values.
            settings.Parse( text );
            Assert.Equal( ( name, weldable, open ), ( settings.Name, settings.Weldable, settings.IsOpen ) );
        }

        [Fact]
        public void LightSettingsChangeOnlyWhatTheFileHolds( )
        {
            string path = Path.Combine( TestKit.TempDir( ), "Lighting.xml" );
            // The file sets only the ambient colour (with stray spaces), the directional light's
            // direction and the radius of the point lights at index 1 and 2. There is no point
            // light at index 2, so Point2 must be passed over without error.
            File.WriteAllText( path, "<Lighting><Ambient><Color> 0.1, 0.25 ,0.5,1 </Color></Ambient>" +
                "<Directional0><Direction>0,-1.5,0</Direction></Directional0><Point1><Radius>7.5</Radius></Point1><Point2><Radius>1</Radius></Point2></Lighting>" );
            var lights = new LightingParameters { Ambient = new AmbientLightComponent( ), Directional = new DirectionalLightComponent( ) };
            lights.Directional.Color = new Vector4( 5 );
            lights.Points.Add( new PointLightComponent { Position = new Vector3( 1, 2, 3 ), Radius = 4, Color = new Vector4( 6 ) } );
            lights.Points.Add( new PointLightComponent { Position = new Vector3( 7 ), Radius = 8 } );
            CultureInfo culture = CultureInfo.CurrentCulture;
            // German culture writes decimals with a comma, so this checks that 0.25 and 7.5 are
            // read without regard to the current culture.
            CultureInfo.CurrentCulture = new CultureInfo( "de-DE" );
            try
            {
                LightSettingsLoader.Load( path, lights );
                // Without a directional light or point lights the same file still loads.
                LightSettingsLoader.Load( path, new LightingParameters { Ambient = new AmbientLightComponent( ) } );
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                Directory.Delete( Path.GetDirectoryName( path ), true );
            }

            Assert.Equal( new Vector4( 0.1f, 0.25f, 0.5f, 1 ), lights.Ambient.Color );
            // Values the file does not name keep what was set in code: the directional colour
            // stays 5, and point light 0 is untouched.
            Assert.Equal( new Vector4( 5 ), lights.Directional.Color );
            Assert.Equal( new Vector3( 0, -1.5f, 0 ), lights.Directional.Direction );
            Assert.Equal( ( new Vector3( 1, 2, 3 ), 4f, new Vector4( 6 ) ), ( lights.Points[0].Position, lights.Points[0].Radius, lights.Points[0].Color ) );
            // Point1 is the second light in the list; its position stays 7 and only its radius
            // becomes 7.5.
            Assert.Equal( ( new Vector3( 7 ), 7.5f ), ( lights.Points[1].Position, lights.Points[1].Radius ) );
        }

        /// <summary>
        /// Runs test with HOME set to a new temporary folder and passes it the save path inside
        /// that folder. HOME is restored and the folder deleted even when an assertion fails.
        /// </summary>
        private static void WithHome( Action<string> test )
        {
            string home = Environment.GetEnvironmentVariable( "HOME" );
            string temp = TestKit.TempDir( );
            Environment.SetEnvironmentVariable( "HOME", temp );
            try
            {
                test( GameHarness.SavePathIn( temp ) );
            }
            finally
            {
                Environment.SetEnvironmentVariable( "HOME", home );
                Directory.Delete( temp, true );
            }
        }

        [Fact]
        public void SaveFileKeepsTheHighestLevel( )
        {
            WithHome( path =>
            {
                new GameStateComponent { HighestUnlockedLevel = 17 }.SaveData( );
                // The file holds just the level number as text; Trim allows a trailing line break.
                Assert.Equal( "17", File.ReadAllText( path ).Trim( ) );
                var loaded = new GameStateComponent( );
                loaded.LoadData( );
                Assert.Equal( 17, loaded.HighestUnlockedLevel );

                // Saving over an existing file replaces it.
                new GameStateComponent { HighestUnlockedLevel = 5 }.SaveData( );
                loaded.LoadData( );
                Assert.Equal( 5, loaded.HighestUnlockedLevel );
            } );
        }

        /// <summary>
        /// A missing file leaves the level already in memory (9), and an empty or non-numeric file
        /// resets it to 1. Only the first line is read, so 12 followed by other text still loads as
        /// 12.
        /// </summary>
        [Theory]
        [InlineData( null, 9 )]
        [InlineData( "", 1 )]
        [InlineData( "level twelve", 1 )]
        [InlineData( "12\nnot read", 12 )]
        public void BadSaveFileFallsBackToLevelOne( string contents, int expected )
        {
            WithHome( path =>
            {
                if( contents != null )
                {
                    // A fresh HOME has none of the save folders yet.
                    Directory.CreateDirectory( Path.GetDirectoryName( path ) );
                    File.WriteAllText( path, contents );
                }
                var state = new GameStateComponent { HighestUnlockedLevel = 9 };
                state.LoadData( );
                Assert.Equal( expected, state.HighestUnlockedLevel );
            } );
        }

        [Fact]
        public void LevelsAreOrderedByFileName( )
        {
            string cwd = Directory.GetCurrentDirectory( );
            string temp = TestKit.TempDir( );
            // The files are written in scrambled order with two-digit numbers, so file-name order
            // and number order agree. Notes.txt shows that other files are left out.
            int[] numbers = { 7, 12, 1, 30, 3, 22, 9, 15, 2, 40, 18, 5 };
            Directory.CreateDirectory( Path.Combine( temp, "Content", "Levels" ) );
            foreach( int n in numbers )
            {
                File.WriteAllText( Path.Combine( temp, "Content", "Levels", $"Level{n:00}.xml" ), "<Level/>" );
            }
            File.WriteAllText( Path.Combine( temp, "Content", "Levels", "Notes.txt" ), "" );
            try
            {
                Directory.SetCurrentDirectory( temp );
                Assert.Equal( numbers.OrderBy( n => n ).Select( n => $"Level{n:00}.xml" ),
                    new LevelManagerComponent( ).LevelPaths.Select( Path.GetFileName ) );

                // The shipped levels: file i and title i are level i + 1.
                Directory.SetCurrentDirectory( AppContext.BaseDirectory );
                var levels = new LevelManagerComponent( );
                // Run from the build folder, the shipped content holds exactly 40 levels, and the
                // title list lines up with the file list.
                Assert.Equal( 40, levels.LevelPaths.Count );
                for( int i = 0; i < 40; i++ )
                {
                    Assert.Equal( $"Level{i + 1:00}.xml", Path.GetFileName( levels.LevelPaths[i] ) );
                    Assert.StartsWith( $"Level {i + 1}:", levels.LevelTitles[i] );
                }
            }
            finally
            {
                Directory.SetCurrentDirectory( cwd );
                Directory.Delete( temp, true );
            }
        }
    }
}
