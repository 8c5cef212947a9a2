/*
 * Builds the title screen. It registers itself with the screen manager and sets up config-loaded
 * lighting, a background playfield and gameplay camera, a title wall quad, start and hint text, a
 * main menu, an options menu and an exit popup. Until a primary player is chosen, only the start
 * prompt shows. The first Enter, Space or A press picks the player, swaps the prompts and brings
 * on the main menu. Menu callbacks switch between the two menus, open level select, or raise the
 * reusable exit popup. Each update gates input on the transition state and orbits the lights with
 * game time.
 */
using System;
using BEPUphysics.MathExtensions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TalneTix.GameFramework;
using Microbial.GameObjects;
using Media = Microsoft.Xna.Framework.Media;

namespace Microbial
{
    /// <summary>
    /// Obligatory.
    /// </summary>
    public class TitleScreen : GameObject
    {
        /// <summary>
        /// OnUpdate reads this component's on-top state and transition position to decide whether
        /// input is accepted.
        /// </summary>
        private GameScreenComponent                     m_Screen;                    
        private ButtonText                              m_StartText;
        private ButtonText                              m_MenuButtonText;

        // Background cell and camera stuff.
        private Playfield                               m_Background;
        private LightingParameters                      m_Lighting;

        // Animated light stuff.
        private Vector3                                 m_Point0Start;
        /// <summary>
        /// These are the point light positions after the config is loaded, used as fixed centers
        /// for the orbits in OnUpdate.
        /// </summary>
        private Vector3                                 m_Point1Start;
        /// <summary>
        /// This base direction is rotated about Y each frame, so the light's tilt from the Y axis
        /// never changes.
        /// </summary>
        private Vector3                                 m_MainLightDirection;

        // List menus.
        private ListMenu                                m_MainMenu;
        private ListMenu                                m_OptionsMenu;

        /// <summary>
        /// The popup is built once in the constructor and reused by ExitGame_Click, MainMenu_Back
        /// and ExitPopup_Cancel.
        /// </summary>
        private PromptPopup                             m_ExitPopup;

        private GameStateComponent                      m_GameState;

        /// <summary>
        /// Initializes a new instance of the TitleScreen class.
        /// </summary>
        public TitleScreen( ScreenManager screenManager ) : base( "TitleScreen" )
        {
            screenManager.Screens.Add( this );

            #region Screen and update handlers
            m_Screen = new GameScreenComponent();
            m_Screen.TransitionOnTime = 0.75f;
            m_Screen.TransitionOffTime = 0.25f;
            AddComponent( m_Screen );

            AddComponent( new InputHandlerComponent( HandleInput ) );
            AddComponent( new UpdateableComponent( OnUpdate ) );

            // The game state is fetched early because the start label, the volume items and
            // LoadData below all read it.
            m_GameState = Nearest<GameStateComponent>();
            #endregion

            #region World
            RenderTargets.PlayfieldSourceTexture = GetContentManager().Load<Texture2D>( 
                "Content/Textures/BlueCarpet" );

            // Load and prepare the lights.
            m_Lighting = new LightingParameters();
            m_Lighting.Ambient = new AmbientLightComponent();
            m_Lighting.Directional = new DirectionalLightComponent();
            // Two point lights are created before loading because the config fills them and later
            // code indexes Points[0] and Points[1] directly.
            m_Lighting.Points.Add( new PointLightComponent() );
            m_Lighting.Points.Add( new PointLightComponent() );

            // Load from our config file.
            LightSettingsLoader.Load( "Content/Materials/Lighting.xml", m_Lighting );
            // Applied after loading, this tints the configured color by keeping red and alpha and
            // halving green and blue. For example, white (1,1,1,1) becomes (1,0.5,0.5,1).
            m_Lighting.Points[ 0 ].Color *= new Vector4( 1f, 0.5f, 0.5f, 1f );

            m_Point0Start = m_Lighting.Points[ 0 ].Position;
            m_Point1Start = m_Lighting.Points[ 1 ].Position;
            // Normalizing (0, 0.9, 0.1) gives about (0, 0.994, 0.110).
            m_MainLightDirection = new Vector3( 0f, 0.9f, 0.1f );
            m_MainLightDirection.Normalize();

            AddComponent( m_Lighting.Ambient );
            AddComponent( m_Lighting.Directional );
            AddComponent( m_Lighting.Points[ 0 ] );
            AddComponent( m_Lighting.Points[ 1 ] );

            // Load appropriate Hdr settings.
            Game.RenderManager.HdrPostProcess.LoadSettingsFromFile( 
                "Content/Materials/HdrSettings.xml" );

            // The background playfield sits at the origin with no rotation, and this screen is its
            // parent.
            m_Background = new Playfield( new PartSettings( "" ) {
                Position = Vector3.Zero, Orientation = Quaternion.Identity }, this );

            GameplayCamera camera = new GameplayCamera( this );
            // The new camera becomes the render manager's active camera for the title scene.
            Game.RenderManager.ActiveCamera = camera;
            #endregion

            #region Title text and wall
            m_StartText = new ButtonText( this );
            m_StartText.ButtonFontRelativeSize = 2f;
            m_StartText.Position = new Vector2( 0.5f, 0.5f );
            m_StartText.HorizontalAlignment = TextHorizontalAlignment.Center;
            m_StartText.IsShadowed = true;
            m_StartText.TextFont = GetContentManager().Load<SpriteFont>( "Content/Fonts/StartText" );
            m_StartText.TextSize = TextComponent.GetNaturalSize( m_StartText.TextFont,
                Game.GraphicsDevice );

            m_StartText.SetText( "Press {A} To Start" );
            
            // If a gamepad has been selected, hide the Start text.
            if ( Game.PrimaryPlayer != null )
            {
                m_StartText.Visible = false;
            }

            // Whole wall.
            new ComponentWrapper<ModelComponent>( this ) {
                Component = {
                    Model = GetContentManager().Load<Model>( "GameFrameworkContent/Models/Quad1x1" ),
                    Material = Nearest<MaterialSetComponent>()[ "TitleText" ]
                }
            }.AddComponent( new PreTransformComponent(
                Matrix.CreateScale( new Vector3( 20f, 1f, 5.4885044f ) ) *
                Matrix.CreateTranslation( new Vector3( 0f, 0.5f, -4f ) ) ) );
            #endregion

            #region Menu hint button text
            m_MenuButtonText = new ButtonText( this );
            m_MenuButtonText.TextFont = GetContentManager().Load<SpriteFont>( "Content/Fonts/HintText" );
            m_MenuButtonText.TextSize = TextComponent.GetNaturalSize( m_MenuButtonText.TextFont,
                Game.GraphicsDevice );
            m_MenuButtonText.ButtonFontRelativeSize = 2f;
            m_MenuButtonText.Position = new Vector2( 0.5f, 0.8f );
            // The hint copies the start text's alignment and shadow so both prompts match.
            m_MenuButtonText.HorizontalAlignment = m_StartText.HorizontalAlignment;
            m_MenuButtonText.IsShadowed = m_StartText.IsShadowed;
            m_MenuButtonText.SetText( "Enter: Select     Esc: Back" );

            // This mirrors the start text: the hint shows only once a primary player exists, and
            // HandleInput reveals it later otherwise.
            if ( Game.PrimaryPlayer == null )
            {
                m_MenuButtonText.Visible = false;
            }
            #endregion

            #region Main Menu
            m_MainMenu = new ListMenu( this );
            m_MainMenu.Position = new Vector2( 0.5f, 0.45f );

            // Font details.
            SpriteFont menuFont = GetContentManager().Load<SpriteFont>( "Content/Fonts/MenuFont" );
            float menuFontSize = TextComponent.GetNaturalSize( menuFont, Game.GraphicsDevice );

            // Miscellaneous settings.
            string gameStartText = "Start Game";
            // Only the label changes: level 1 shows "Start Game" and level 2 or higher shows
            // "Continue Game". Both call StartGame_Click.
            if ( m_GameState.CurrentLevel > 1 )
            {
                gameStartText = "Continue Game";
            }

            SimpleMenuItem mainStartGame = new SimpleMenuItem( m_MainMenu, gameStartText, StartGame_Click );
            mainStartGame.Font = menuFont;
            mainStartGame.FontSize = menuFontSize;
            
            SimpleMenuItem options = new SimpleMenuItem( m_MainMenu, "Options", Options_Click );
            options.Font = menuFont;
            options.FontSize = menuFontSize;

            SimpleMenuItem mainExit = new SimpleMenuItem( m_MainMenu, "Exit Game", 
                ExitGame_Click );
            mainExit.Font = menuFont;
            mainExit.FontSize = menuFontSize;

            // Selection states are refreshed after all three items are added, so the highlight
            // matches the item list.
            m_MainMenu.UpdateItemSelectedStates();
            m_MainMenu.OnItemChanged = Menu_ItemChanged;
            m_MainMenu.OnMenuBack = MainMenu_Back;

            // The menu starts hidden. It comes on at once if a player is already set; otherwise
            // HandleInput brings it on at the first press.
            m_MainMenu.Hide();

            // Skip player selection if the player is already defined.
            if ( Game.PrimaryPlayer != null )
            {
                m_MainMenu.TransitionOn();
            }
            #endregion

            #region Options Menu
            m_OptionsMenu = new ListMenu( this );
            m_OptionsMenu.Position = new Vector2( 0.5f, 0.45f );

            // Miscellaneous settings.
            menuFontSize *= 0.7f;

            // This chained assignment copies MediaPlayer's current volume into the game state and
            // the item. The music volume stored in the game state is therefore overwritten from
            // the player at each construction.
            SimpleFloatMenuItem ambVolumeItem = new SimpleFloatMenuItem( m_OptionsMenu,
                "Ambience / Music Volume: " )
            {
                Font = menuFont, 
                FontSize = menuFontSize,
                Value = m_GameState.MusicMasterVolume = MediaPlayer.Volume
            };

            // Moving the slider updates the stored value and the live MediaPlayer volume together.
            ambVolumeItem.OnChanged = value =>
            {
                m_GameState.MusicMasterVolume = value;
                MediaPlayer.Volume = value;
            };

            SimpleFloatMenuItem sndVolumeItem = new SimpleFloatMenuItem( m_OptionsMenu, 
                "Sound Volume: " )
            {
                Font = menuFont, 
                FontSize = menuFontSize,
                Value = m_GameState.SoundMasterVolume
            };

            // Along with storing the new sound volume, a sample plays at that level so the change
            // is audible right away.
            sndVolumeItem.OnChanged = value =>
            {
                m_GameState.SoundMasterVolume = value;
                Nearest<SoundBankComponent>().MasterVolume = value;
                Nearest<SoundBankComponent>().Play( "ProteinDissolve" );                
            };
            #endregion

            #region Application settings
            // Back from the options menu returns to the main menu through OptionsMenu_Back, and
            // the same move sound as the main menu is used.
            m_OptionsMenu.UpdateItemSelectedStates();
            m_OptionsMenu.OnItemChanged = Menu_ItemChanged;
            m_OptionsMenu.OnMenuBack = OptionsMenu_Back;

            // The options menu stays hidden until Options_Click brings it on.
            m_OptionsMenu.Hide();
            #endregion

            #region Popups
            // The popup's text and button hints use the start text's font. Confirm exits the game
            // and cancel removes the popup.
            m_ExitPopup = new PromptPopup( Game.ScreenManager, "Exit the game?", 
                ExitPopup_Confirm, ExitPopup_Cancel, "Enter: Yes      Esc: No" )
            {
                Font = m_StartText.TextFont, 
                ButtonsFont = m_StartText.TextFont 
            };
            m_ExitPopup.Find<GameScreenComponent>().PreserveOnRemoval = true;
            #endregion

            // Load content (achievements, etc.) once the device has been selected.
            m_GameState.LoadData();

            // Synchronize fade screen with transitions.
            m_Screen.OnTransitionChanged = screenManager.FadeLayer.OnTransitionChanged;
        }

        /// <summary>
        /// Input is off when another screen is on top, while transitioning on below 0.5, or in any
        /// other state below 1. For example, transitioning on at 0.6 is active, fully on at 1 is
        /// active, and transitioning off at 0.9 is inactive.
        /// </summary>
        private void OnUpdate( GameTime gameTime )
        {
            if ( m_Screen.IsOnTop == false ||
                ( m_Screen.TransitionState == ScreenTransitionState.TransitioningOn &&
                m_Screen.TransitionPosition < 0.5f ) ||
                ( m_Screen.TransitionState != ScreenTransitionState.TransitioningOn &&
                m_Screen.TransitionPosition < 1f ) )
            {
                Find<InputHandlerComponent>().IsActive = false;
            }
            else
            {
                Find<InputHandlerComponent>().IsActive = true;
            }

            #region Dynamic lighting movement
            // Each point light circles its start position at radius 2 in the XZ plane. Light 0
            // turns at 1.1 rad/s, a period of about 5.7 seconds, and light 1 turns the opposite
            // way at 1.4 rad/s. The directional light spins about Y at 4 rad/s.
            float phase = ( float )gameTime.TotalGameTime.TotalSeconds;
            m_Lighting.Points[ 0 ].Position = m_Point0Start + Vector3.Transform(
                Vector3.Right * 2f, Matrix.CreateRotationY( phase * 1.1f ) );
            m_Lighting.Points[ 1 ].Position = m_Point1Start + Vector3.Transform(
                Vector3.Right * 2f, Matrix.CreateRotationY( -phase * 1.4f ) );
            m_Lighting.Directional.Direction = Vector3.Transform( m_MainLightDirection,
                Matrix.CreateRotationY( -phase * 4f ) );
            #endregion
        }

        private void HandleInput( InputContext inputContext )
        {
            GameStateComponent gameState = Nearest<GameStateComponent>();

            // Assign a primary player if none exists.
            if ( inputContext.IsSinglePress( Keys.Enter ) || 
                inputContext.IsSinglePress( Keys.Space ) ||
                inputContext.IsSinglePress( Buttons.A ) )
            {
                // Once a player is set, these presses do nothing here and are left to the menus.
                if ( Game.PrimaryPlayer == null )
                {
                    // The player is taken from whoever is pressing A, and a null result falls back
                    // to player one.
                    Game.PrimaryPlayer = inputContext.WhosPressing( Buttons.A );
                    if ( Game.PrimaryPlayer == null )
                    {
                        Game.PrimaryPlayer = PlayerIndex.One;
                    }
                    
                    m_MenuButtonText.Visible = true;
                    m_StartText.Visible = false;

                    // Play effect.
                    Nearest<SoundBankComponent>().Play( "ProteinDissolve" );

                    m_MainMenu.TransitionOn();
                }
            }
        }

        #region Main menu event handlers
        private void StorageDevice_Selected()
        {
            m_GameState.LoadData();
        }

        /// <summary>
        /// The confirm sound plays first, then the screen manager moves to a new level select
        /// screen.
        /// </summary>
        private void StartGame_Click()
        {
            Nearest<SoundBankComponent>().Play( "ProteinDissolve" );
            Game.ScreenManager.TransitionTo( new LevelSelectScreen( Game.ScreenManager ) );
        }

        private void Options_Click()
        {
            Nearest<SoundBankComponent>().Play( "ProteinDissolve" );

            // The first item is selected before the options menu comes on, so it always opens at
            // the top.
            m_MainMenu.TransitionOff();
            m_OptionsMenu.SelectFirstItem();
            m_OptionsMenu.TransitionOn();
        }

        private void Purchase_Click()
        {
            Game.ScreenManager.TransitionTo( new NagScreen( Game.ScreenManager ) );
        }

        private void ExitGame_Click()
        {
            Nearest<SoundBankComponent>().Play( "ProteinDissolve" );
            // The Exit item and the main menu's back action raise the same popup instance, but
            // only this path plays the confirm sound.
            Game.ScreenManager.TransitionPopupOn( m_ExitPopup );
        }
        
        private void MainMenu_Back()
        {
            Game.ScreenManager.TransitionPopupOn( m_ExitPopup );
        }

        private void Menu_ItemChanged()
        {
            Nearest<SoundBankComponent>().Play( "MenuMove" );
        }
        #endregion

        #region Option menu event handlers
        private void OptionsMenu_Back()
        {
            // This reverses Options_Click: the options menu goes off and the main menu comes back
            // on.
            m_OptionsMenu.TransitionOff();
            m_MainMenu.TransitionOn();
        }
        #endregion

        #region Popup menu event handlers
        private void ExitPopup_Confirm()
        {
            Game.Exit();
        }

        private void ExitPopup_Cancel()
        {
            // Cancel only removes the popup. The main menu underneath stays as it was.
            Game.ScreenManager.TransitionPopupOff( m_ExitPopup );
        }
        #endregion
    }
}
