/*
 * Tests the framework's screen manager, its draw, update and input gates, its menus and ButtonText
 * inside one running game shared through SharedGame. Each test starts with TestKit.Blank, so
 * whatever an earlier test left in the shared game is faded away first. Screens are GameObjects
 * with a GameScreenComponent. The tests move them between the manager's Screens, Popups and
 * InactiveScreens and read TransitionState, TransitionPosition and IsOnTop as frames pass. A text
 * counts as drawn when it appears in the Locator's Renderable2dComponent list; updates and input
 * are counted by an UpdateProbe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TalneTix.GameFramework;
using Xunit;

namespace Microbial.Tests
{
    /// <summary>Screens, popups, subtree gates, menus and ButtonText in a running game.</summary>
    public class UiTests : IClassFixture<SharedGame>
    {
        private readonly GameHarness h;

        public UiTests( SharedGame game )
        {
            h = game.H;
        }

        /// <summary>
        /// Short accessor for a screen's GameScreenComponent.
        /// </summary>
        private static GameScreenComponent S( GameObject screen )
        {
            return screen.Find<GameScreenComponent>( );
        }

        [Fact]
        public void ScreensTakeTurnsAndPopupsStackAbove( )
        {
            ScreenManager sm = h.Screens;
            GameObject first = TestKit.Blank( h );
            S( first ).TransitionOffTime = 0.2f;
            S( first ).PreserveOnRemoval = true;
            var firstProbe = new UpdateProbe( first );
            GameObject next = TestKit.NewScreen( h, "Next", 0.2f, 0.2f );
            var nextProbe = new UpdateProbe( next );
            string atAction = null;
            // The queued action records the old screen's state, whether it is still under Screens,
            // and the new screen's position. The expected "Off True 0" shows it runs after the old
            // screen has faded fully off, but before that screen is moved away and before the new
            // one starts.
            sm.BetweenTransitionActionQueue.Enqueue( ( ) => atAction = S( first ).TransitionState + " " + ( first.Parent == sm.Screens ) + " " + S( next ).TransitionPosition );

            // TransitionTo puts next under Screens at once, at index 0, with a RenderableComponent
            // that hides it until its turn.
            sm.TransitionTo( next );
            Assert.Same( next, sm.Screens.Children[0] );
            Assert.NotNull( next.Find<RenderableComponent>( ) );
            var firstPositions = new List<float>( );
            h.Frames( 1 );
            h.Until( ( ) =>
            {
                if( first.Parent == sm.Screens )
                {
                    // The new screen waits hidden, frozen and deaf until the old one has faded off.
                    firstPositions.Add( S( first ).TransitionPosition );
                    Assert.Equal( 0, S( next ).TransitionPosition );
                    Assert.False( next.Find<RenderableComponent>( ).Visible );
                    Assert.Equal( 0, nextProbe.Updates + nextProbe.Inputs );
                }
                return S( next ).TransitionState == ScreenTransitionState.On;
            } );
            // More than three samples, none higher than the one before: the old screen fades
            // steadily over its 0.2 s.
            Assert.True( firstPositions.Count > 3 );
            Assert.Equal( firstPositions.OrderByDescending( p => p ), firstPositions );
            Assert.Equal( "Off True 0", atAction );
            // Once on, next is the top screen, drawn and updated.
            Assert.True( S( next ).IsOnTop && next.Find<RenderableComponent>( ).Visible && nextProbe.Updates > 0 );

            // A preserved screen is parked whole; the others are torn down.
            Assert.Same( sm.InactiveScreens, first.Parent );
            // PreserveOnRemoval keeps the parked screen's components in place.
            Assert.NotNull( S( first ) );
            int parkedUpdates = firstProbe.Updates;
            GameObject third = TestKit.NewScreen( h, "Third", 0.05f, 0.05f );
            // Replacing next with third tears next down, leaving it with no parent and no
            // components. The parked first screen gets no updates in the meantime.
            sm.TransitionTo( third );
            h.Until( ( ) => S( third ).TransitionState == ScreenTransitionState.On );
            Assert.Null( next.Parent );
            Assert.Empty( next.Components );
            Assert.Equal( parkedUpdates, firstProbe.Updates );

            // Popups: parked until shown, the top one takes IsOnTop, screens stay drawn beneath.
            GameObject popup = TestKit.NewScreen( h, "Popup", 0.2f, 0.2f, sm.InactiveScreens );
            // The popup is created under InactiveScreens, and TransitionPopupOn moves it into
            // Popups at once.
            S( popup ).PreserveOnRemoval = true;
            sm.TransitionPopupOn( popup );
            Assert.Same( sm.Popups, popup.Parent );
            h.Until( ( ) => S( popup ).TransitionState == ScreenTransitionState.On );
            // The popup takes IsOnTop from third, which stays visible beneath it.
            Assert.True( S( popup ).IsOnTop );
            Assert.False( S( third ).IsOnTop );
            Assert.True( third.Find<RenderableComponent>( ).Visible );

            GameObject second = TestKit.NewScreen( h, "Second", 0.05f, 0.05f, sm.InactiveScreens );
            sm.TransitionPopupOn( second );
            h.Until( ( ) => S( second ).TransitionState == ScreenTransitionState.On );
            // A second popup stacks above the first and takes IsOnTop; turning it off hands
            // IsOnTop back to the first.
            Assert.True( S( second ).IsOnTop );
            Assert.False( S( popup ).IsOnTop );
            sm.TransitionPopupOff( second );
            // The second popup is not preserved, so once off it is removed and emptied.
            h.Until( ( ) => second.Parent == null );
            Assert.Empty( second.Components );
            Assert.True( S( popup ).IsOnTop );

            sm.TransitionPopupOff( popup );
            // The first popup is preserved, so it returns to InactiveScreens and the screen
            // beneath regains IsOnTop.
            h.Until( ( ) => popup.Parent == sm.InactiveScreens );
            Assert.True( S( third ).IsOnTop );

            // Shown again while fading off, a popup starts over from 0.
            sm.TransitionPopupOn( popup );
            h.Until( ( ) => S( popup ).TransitionState == ScreenTransitionState.On );
            sm.TransitionPopupOff( popup );
            h.Frames( 3 );
            // Three frames into its 0.2 s fade-off, the position lies strictly between on and off.
            Assert.InRange( S( popup ).TransitionPosition, 0.01f, 0.99f );
            sm.TransitionPopupOn( popup );
            // Showing it again resets the position to 0 in TransitioningOn instead of turning back
            // from mid-fade.
            Assert.Equal( 0, S( popup ).TransitionPosition );
            Assert.Equal( ScreenTransitionState.TransitioningOn, S( popup ).TransitionState );
            h.Until( ( ) => S( popup ).TransitionState == ScreenTransitionState.On );
        }

        /// <summary>
        /// Each row names a gate and whether text below it is drawn, updated and heard. "hidden"
        /// blocks all three, "frozen" blocks only updates, "deaf" blocks only input, and a gate
        /// parked in InactiveScreens blocks everything.
        /// </summary>
        [Theory]
        [InlineData( "hidden", false, false, false )]
        [InlineData( "parked", false, false, false )]
        [InlineData( "frozen", true, false, true )]
        [InlineData( "deaf", true, true, false )]
        [InlineData( "open", true, true, true )]
        public void GatesKeepTheirSubtreeFromDrawUpdateAndInput( string gate, bool drawn, bool updated, bool heard )
        {
            GameObject screen = TestKit.Blank( h );
            // The gate sits two levels above the leaf, so its effect must pass through Middle,
            // which has no components.
            var gateObject = new GameObject( "Gate", gate == "parked" ? h.Screens.InactiveScreens : screen );
            if( gate == "hidden" ) gateObject.AddComponent( new RenderableComponent { Visible = false } );
            if( gate == "frozen" ) gateObject.AddComponent( new UpdateableComponent { IsActive = false } );
            if( gate == "deaf" ) gateObject.AddComponent( new InputHandlerComponent { IsActive = false } );
            var leaf = new GameObject( "Leaf", new GameObject( "Middle", gateObject ) );
            TextComponent text = TestKit.Text( leaf, "shown" );
            // A text hidden on its own is never drawn, whichever gate is above it.
            TextComponent hiddenText = TestKit.Text( leaf, "hidden", false );
            var probe = new UpdateProbe( leaf );

            h.Frames( 5 );
            List<FrameworkComponent> drawnList = h.Game.Locator.GetComponents( typeof( Renderable2dComponent ) );
            Assert.Equal( drawn, drawnList.Contains( text ) );
            Assert.DoesNotContain( hiddenText, drawnList );
            Assert.Equal( updated, probe.Updates > 0 );
            Assert.Equal( heard, probe.Inputs > 0 );
        }

        /// <summary>
        /// Each row gives a key sequence and the selected index after each key. The three-item list
        /// wraps: Down from 2 goes to 0 and Up from 0 goes to 2. The 3-by-2 grid holds items 0 1 2
        /// above 3 4 and does not wrap. Left at 0 and Right at 2 stay put, and Down from 2 stays
        /// because the spot below is empty. Down from 1 reaches 4, and Right at 4 stays.
        /// </summary>
        [Theory]
        [InlineData( false, "Down Down Down Up Up", "1 2 0 2 1", 0.5f, 0.525f )]
        [InlineData( true, "Left Up Right Right Right Down Left Down Right Up Left Down", "0 0 1 2 2 2 1 4 4 1 0 3", 0.5f, 0.6f )]
        public void MenusMoveClickAndGoBack( bool grid, string keys, string expected, float lastX, float lastY )
        {
            GameObject screen = TestKit.Blank( h );
            // The grid's 0.6 by 0.4 area is centered on 0.5, which places the last item, in column
            // 1 of row 1, at x 0.5 and y 0.6.
            Menu menu = grid
                ? new GridMenu( screen ) { RowSize = 3, RowCount = 2, Size = new Vector2( 0.6f, 0.4f ), Position = new Vector2( 0.5f ) }
                : new ListMenu( screen ) { Position = new Vector2( 0.5f ) };
            var clicks = new List<int>( );
            var items = new List<MenuItem>( );
            for( int i = 0; i < ( grid ? 5 : 3 ); i++ )
            {
                int n = i;
                // n copies i so that each callback records its own index rather than the loop's
                // final value.
                items.Add( new SimpleMenuItem( menu, "Item " + i, ( ) => clicks.Add( n ) ) );
            }
            int changes = 0, backs = 0;
            menu.OnItemChanged = ( ) => changes++;
            menu.OnMenuBack = ( ) => backs++;
            // Selection starts at index 0 before any key is pressed.
            menu.SelectFirstItem( );
            menu.Show( );

            var seen = new List<int>( );
            foreach( string key in keys.Split( ' ' ) )
            {
                h.Press( Enum.Parse<Keys>( key ), 1 );
                seen.Add( menu.SelectedIndex );
            }
            Assert.Equal( expected, string.Join( " ", seen ) );
            // Prepending 0 pairs each index with the one before it, starting from the initial 0.
            // The number of differences is the number of real moves, so OnItemChanged must fire
            // only for keys that change the selection.
            Assert.Equal( seen.Zip( seen.Prepend( 0 ), ( a, b ) => a != b ).Count( c => c ), changes );
            // Exactly one item, the selected one, reports IsSelected.
            Assert.Equal( new[] { menu.SelectedIndex }, Enumerable.Range( 0, items.Count ).Where( i => items[i].IsSelected ) );
            Assert.Equal( lastX, items.Last( ).Position.X, 4 );
            Assert.Equal( lastY, items.Last( ).Position.Y, 4 );

            // Enter clicks only the selected item, once, and Esc fires OnMenuBack once.
            h.Press( Keys.Enter, 1 );
            h.Press( Keys.Escape, 1 );
            Assert.Equal( new[] { menu.SelectedIndex }, clicks );
            Assert.Equal( 1, backs );

            // A hidden menu takes no keys.
            int index = menu.SelectedIndex;
            menu.Hide( );
            // A heard key would change the selection: Down in the list from index 1, Up in the
            // grid from index 3.
            h.Press( grid ? Keys.Up : Keys.Down, 1 );
            h.Press( Keys.Enter, 1 );
            Assert.Equal( index, menu.SelectedIndex );
            Assert.Single( clicks );
        }

        [Fact]
        public void FloatItemStepsByTenthsAndStopsAtItsLimits( )
        {
            GameObject screen = TestKit.Blank( h );
            var menu = new ListMenu( screen );
            // A plain first item, so that one Down selects the float item.
            new SimpleMenuItem( menu, "Other" );
            var item = new SimpleFloatMenuItem( menu, "Vol: " );
            var values = new List<float>( );
            item.OnChanged = v => values.Add( v );
            item.Value = 0.46f;
            // The label rounds 0.46 to 50%.
            Assert.Equal( "Vol: 50%", item.Label );
            menu.SelectFirstItem( );
            menu.Show( );
            h.Press( Keys.Down, 1 );

            var labels = new List<string>( );
            // Six Rights and eleven Lefts; the last press of each run hits a limit, so the label
            // repeats 100 and 0.
            foreach( Keys key in Enumerable.Repeat( Keys.Right, 6 ).Concat( Enumerable.Repeat( Keys.Left, 11 ) ) )
            {
                h.Press( key, 1 );
                labels.Add( item.Label );
            }
            // Substring drops the five-character "Vol: " prefix and the trailing '%'.
            Assert.Equal( "60 70 80 90 100 100 90 80 70 60 50 40 30 20 10 0 0",
                string.Join( " ", labels.Select( l => l.Substring( 5, l.Length - 6 ) ) ) );
            // A maximum of 1 and a final value of 0 show the value kept within 0 to 1.
            Assert.Equal( 16, values.Count );
            Assert.Equal( 1f, values.Max( ), 5 );
            Assert.Equal( 0f, item.Value, 5 );
        }

        /// <summary>
        /// Glyph scale is the button font's size relative to the text size: 2 makes glyphs taller
        /// than the text, 0.5 makes them shorter.
        /// </summary>
        [Theory]
        [InlineData( TextHorizontalAlignment.Left, 2f )]
        [InlineData( TextHorizontalAlignment.Center, 2f )]
        [InlineData( TextHorizontalAlignment.Right, 0.5f )]
        public void ButtonTextLaysPiecesEdgeToEdge( TextHorizontalAlignment alignment, float glyphScale )
        {
            GameObject screen = TestKit.Blank( h );
            var text = new ButtonText( screen ) { HorizontalAlignment = alignment, ButtonFontRelativeSize = glyphScale, TextSize = 0.05f, Position = new Vector2( 0.5f, 0.6f ) };
            // Setting text twice checks that the new text's pieces replace the old ones rather
            // than being added to them.
            text.SetText( "Old {A}" );
            text.SetText( "Press {A} or {B} then {Q}" );
            List<TextComponent> pieces = text.Children[0].Components.Cast<TextComponent>( ).ToList( );

            // The text is split into runs. {A} and {B} each become one character in the button
            // font, while {Q} stays literal in a text piece of its own.
            Assert.Equal( "Press |'| or |)| then |{Q}", string.Join( "|", pieces.Select( p => p.TextBuilder.ToString( ) ) ) );
            Viewport viewport = h.Game.GraphicsDevice.Viewport;
            // x tracks where each piece's left edge should be, as a fraction of screen width.
            float x = pieces[0].Position.X, glyph = 0.05f * glyphScale;
            for( int i = 0; i < pieces.Count; i++ )
            {
                TextComponent piece = pieces[i];
                bool isGlyph = i == 1 || i == 3;
                Assert.Same( isGlyph ? text.ButtonFont : text.TextFont, piece.Font );
                Assert.Equal( isGlyph ? glyph : 0.05f, piece.Size, 5 );
                Assert.Equal( !isGlyph, piece.IsShadowed );
                Assert.Equal( x, piece.Position.X, 4 );
                // The shorter run is pushed down by half the height difference so it is centered.
                // With scale 2, glyphs are 0.1 tall and text pieces sit at 0.625. With scale 0.5,
                // glyphs are 0.025 tall and sit at 0.6125, while text stays at 0.6.
                float shift = Math.Max( 0, ( isGlyph ? 0.05f : glyph ) - piece.Size ) / 2;
                Assert.Equal( 0.6f + shift, piece.Position.Y, 4 );
                // The measured pixel width times Size over the font's line spacing gives a width
                // relative to screen height. Multiplying by viewport height over width turns it
                // into a fraction of screen width.
                x += piece.Font.MeasureString( piece.TextBuilder ).X * piece.Size * viewport.Height / piece.Font.LineSpacing / viewport.Width;
            }
            float width = x - pieces[0].Position.X;
            // Left alignment starts the run at Position.X, Center half the width before it, and
            // Right the full width before it.
            float expectedStart = alignment == TextHorizontalAlignment.Left ? 0.5f : alignment == TextHorizontalAlignment.Center ? 0.5f - width / 2 : 0.5f - width;
            Assert.Equal( expectedStart, pieces[0].Position.X, 4 );

            h.Frames( 1 );
            // After a frame, every piece is listed for drawing.
            Assert.Equal( pieces.Count, h.Game.Locator.GetComponents( typeof( Renderable2dComponent ) ).Intersect( pieces ).Count( ) );
            // Hiding the ButtonText removes all pieces from the list at once, with no frame in
            // between.
            text.Visible = false;
            Assert.Empty( h.Game.Locator.GetComponents( typeof( Renderable2dComponent ) ).Intersect( pieces ) );
        }
    }
}
