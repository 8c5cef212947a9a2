using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microbial;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;
using Xunit;

// One game window at a time: the tests share MonoGame's static state.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Microbial.Tests
{
    /// <summary>
    /// Runs the real game in this process (under Xvfb), frame by frame, with keys pressed through
    /// MonoGame's keyboard state, which the framework's InputManager reads each frame. Each
    /// harness gets its own home folder, so save files never leak between tests.
    /// </summary>
    public sealed class GameHarness : IDisposable
    {
        // The SDL platform hands its pressed-key list to Keyboard when the game is created.
        private static List<Keys> s_Keys =>
            (List<Keys>)typeof( Keyboard ).GetField( "_keys", BindingFlags.NonPublic | BindingFlags.Static ).GetValue( null );

        public GameMain Game;
        public string Home;

        public GameHarness( string saveData = null )
        {
            Home = TestKit.TempDir( );
            Environment.SetEnvironmentVariable( "HOME", Home );
            if( saveData != null )
            {
                Directory.CreateDirectory( Path.GetDirectoryName( SavePath ) );
                File.WriteAllText( SavePath, saveData );
            }

            Directory.SetCurrentDirectory( AppContext.BaseDirectory );
            // The previous game shut the sound system down; let the next one start it again.
            FieldInfo soundState = typeof( SoundEffect ).GetField( "_systemState", BindingFlags.NonPublic | BindingFlags.Static );
            soundState.SetValue( null, Enum.ToObject( soundState.FieldType, 0 ) );
            // Shaders and textures kept in static fields belong to the previous game's device.
            foreach( Type type in new[] { typeof( GameMain ), typeof( GameBase ) }.SelectMany( t => t.Assembly.GetTypes( ) ) )
            {
                foreach( FieldInfo field in type.GetFields( BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic ) )
                {
                    if( typeof( GraphicsResource ).IsAssignableFrom( field.FieldType ) && !field.IsLiteral && !field.IsInitOnly )
                    {
                        field.SetValue( null, null );
                    }
                }
            }

            Game = new GameMain( );
            // One update per tick, so the tests' frame counts are the game's own steps.
            Game.MaxElapsedTime = Game.TargetElapsedTime;
            s_Keys.Clear( );
            Game.RunOneFrame( );
        }

        public string SavePath => SavePathIn( Home );

        /// <summary>Where the game saves progress when HOME is home.</summary>
        public static string SavePathIn( string home ) => Path.Combine( home, "SavedGames", "Microbial", "Microbial", "Player1", "SaveData.txt" );

        public ScreenManager Screens => Game.ScreenManager;

        public GameStateComponent State => Game.RootGameObject.Find<GameStateComponent>( );

        /// <summary>The screen on top of the screen stack.</summary>
        public GameObject TopScreen => Screens.Screens.Children.LastOrDefault( );

        /// <summary>The popup on top, or null.</summary>
        public GameObject TopPopup => Screens.Popups.Children.LastOrDefault( );

        /// <summary>Every text drawn now (shown and not faded out), joined by '|', line breaks as spaces.</summary>
        public string Shown => string.Join( "|", Game.Locator.GetComponents( typeof( TextComponent ) )
            .Cast<TextComponent>( ).Where( t => t.Alpha > 0 ).Select( t => t.TextBuilder.ToString( ).Replace( '\n', ' ' ) ) );

        /// <summary>The 3D scene root of the level on top.</summary>
        public GameObject Scene => TopScreen.Children.First( c => c.Name == "3dSceneRoot" );

        /// <summary>The parts named name in the level on top.</summary>
        public List<GameObject> Parts( string name ) => Scene.Children.Where( c => c.Name == name ).ToList( );

        /// <summary>True once the game asked the platform to quit.</summary>
        public bool Exited
        {
            get
            {
                object platform = typeof( Microsoft.Xna.Framework.Game ).GetField( "Platform", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( Game );
                return (int)platform.GetType( ).GetField( "_isExiting", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( platform ) > 0;
            }
        }

        /// <summary>Skips the logo and waits for the title's main menu.</summary>
        public TitleScreen ToMainMenu( )
        {
            Press( Keys.Enter, 0 );
            TitleScreen title = WaitForScreen<TitleScreen>( );
            Frames( 20 );
            return title;
        }

        public void Frames( int count )
        {
            for( int i = 0; i < count; i++ )
            {
                Game.Tick( );
            }
        }

        /// <summary>Runs frames until the condition holds; fails after maxFrames.</summary>
        public void Until( Func<bool> condition, int maxFrames = 600 )
        {
            for( int i = 0; i < maxFrames && !condition( ); i++ )
            {
                Game.Tick( );
            }

            Assert.True( condition( ), "condition not reached in " + maxFrames + " frames" );
        }

        public void Hold( Keys key, int frames )
        {
            s_Keys.Add( key );
            Frames( frames );
            s_Keys.Remove( key );
            Frames( 1 );
        }

        /// <summary>Holds a key down until the condition holds; fails after maxFrames.</summary>
        public void HoldUntil( Keys key, Func<bool> condition, int maxFrames = 300 )
        {
            s_Keys.Add( key );
            try
            {
                Until( condition, maxFrames );
            }
            finally
            {
                s_Keys.Remove( key );
            }
        }

        /// <summary>Presses and releases a key, then lets the screens settle.</summary>
        public void Press( Keys key, int settleFrames = 30 )
        {
            Hold( key, 2 );
            Frames( settleFrames );
        }

        /// <summary>Waits until the top screen is of type T and fully on.</summary>
        public T WaitForScreen<T>( int maxFrames = 600 ) where T : GameObject
        {
            Until( ( ) => TopScreen is T &&
                TopScreen.Find<GameScreenComponent>( ).TransitionState == ScreenTransitionState.On, maxFrames );
            return (T)TopScreen;
        }

        /// <summary>Starts level number levelNumber from a file in the tests' Levels folder.</summary>
        public GameplayScreen StartLevel( int levelNumber, string testLevelFile )
        {
            Game.RootGameObject.Find<LevelManagerComponent>( ).LevelPaths[levelNumber - 1] =
                Path.Combine( AppContext.BaseDirectory, "Levels", testLevelFile );
            Screens.TransitionTo( new GameplayScreen( Screens, levelNumber ) );
            return WaitForScreen<GameplayScreen>( );
        }

        public void Dispose( )
        {
            s_Keys.Clear( );
            Game.Dispose( );
            Directory.Delete( Home, true );
        }
    }
}
