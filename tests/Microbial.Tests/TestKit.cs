/*
 * Helpers shared by the tests: a class fixture holding one GameHarness for all tests of a class, a
 * probe that counts update and input calls, and builders for screens, text, levels and temporary
 * folders. Blank resets a shared game between tests. It fades off every popup, moves to a new
 * empty screen and waits until nothing else remains.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using TalneTix.GameFramework;

namespace Microbial.Tests
{
    /// <summary>One game shared by the tests of a class; each test starts from its own blank screen.</summary>
    public sealed class SharedGame : IDisposable
    {
        /// <summary>
        /// xUnit creates a fixture once per test class and disposes it after that class's last
        /// test.
        /// </summary>
        public GameHarness H = new GameHarness( );

        public void Dispose( )
        {
            H.Dispose( );
        }
    }

    /// <summary>Counts the updates and input calls its object's subtree gets.</summary>
    public class UpdateProbe
    {
        public int Updates, Inputs;
        public float Seconds;

        public UpdateProbe( GameObject owner )
        {
            // Both components go on owner, so the counts rise only when update and input calls
            // reach that object's subtree.
            owner.AddComponent( new UpdateableComponent( t => { Updates++; Seconds += (float)t.ElapsedGameTime.TotalSeconds; } ) );
            owner.AddComponent( new InputHandlerComponent( c => Inputs++ ) );
        }
    }

    public static class TestKit
    {
        /// <summary>
        /// The screen is attached to parent before it gets its GameScreenComponent. With no parent,
        /// it goes under the manager's Screens.
        /// </summary>
        public static GameObject NewScreen( GameHarness h, string name, float on, float off, GameObject parent = null )
        {
            var screen = new GameObject( name );
            ( parent ?? h.Screens.Screens ).Add( screen );
            screen.AddComponent( new GameScreenComponent { TransitionOnTime = on, TransitionOffTime = off } );
            return screen;
        }

        /// <summary>Replaces every screen and popup with one empty screen that is fully on.</summary>
        public static GameObject Blank( GameHarness h )
        {
            // The loop walks a copy, so popups leaving Popups while they turn off cannot disturb
            // it.
            foreach( GameObject popup in h.Screens.Popups.Children.ToList( ) )
            {
                h.Screens.TransitionPopupOff( popup );
            }

            // The 0.05 s transitions keep the wait short.
            GameObject screen = NewScreen( h, "Blank", 0.05f, 0.05f );
            h.Screens.TransitionTo( screen );
            // The wait ends only when the old screens and popups are gone, not just when the new
            // screen is on.
            h.Until( ( ) => h.Screens.Screens.Children.Count == 1 && h.Screens.Popups.Children.Count == 0 &&
                screen.Find<GameScreenComponent>( ).TransitionState == ScreenTransitionState.On );
            return screen;
        }

        public static TextComponent Text( GameObject owner, string text, bool visible = true )
        {
            // Loads the framework's debug font through the owner's content manager. The visible
            // flag lets tests build text that is present but not drawn.
            var component = new TextComponent { Font = owner.GetContentManager( ).Load<SpriteFont>( "GameFrameworkContent/Fonts/DebugFont" ), Visible = visible };
            component.TextBuilder.Append( text );
            owner.AddComponent( component );
            return component;
        }

        /// <summary>Starts level 2 from a test level file and returns its 3D scene root.</summary>
        public static GameObject Level( GameHarness h, string file )
        {
            // The screens are cleared first, so the level starts over a single blank screen.
            TestKit.Blank( h );
            h.StartLevel( 2, file );
            return h.Scene;
        }

        public static BEPUphysics.Entities.Entity Body( GameObject part )
        {
            return part.Find<EntityComponent>( ).Entity;
        }

        public static string TempDir( )
        {
            // A GUID in "N" form gives each call a new folder name under the system temp path.
            string path = Path.Combine( Path.GetTempPath( ), "microbial-test-" + Guid.NewGuid( ).ToString( "N" ) );
            Directory.CreateDirectory( path );
            return path;
        }
    }
}
