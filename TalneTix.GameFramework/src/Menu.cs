/*
 * Keeps the selection and the items' selected flags in step and forwards show, hide and transition
 * calls to every item. Subclasses supply the layout and the direction handling. Each frame
 * HandleInput lets HandleDirections move SelectedIndex, then compares the index with its value
 * from before the call to decide whether to refresh the flags and raise OnItemChanged. Only then
 * does it check Enter or A to click the selected item, or Escape or B to go back.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// A set of MenuItems under ItemRoot, one of them selected. The menu reads input through its
    /// own InputHandlerComponent and takes none while its selected item is not transitioned on,
    /// so a hidden or fading menu ignores the keys.
    /// </summary>
    public abstract class Menu : GameObject
    {
        #region Declarations
        /// <summary>
        /// Every child must be a MenuItem because GetItem casts. SelectedIndex counts children in
        /// their order under this object.
        /// </summary>
        public GameObject ItemRoot { get; private set; }
        public Vector2 Position { get; set; }
        /// <summary>
        /// Setting this directly leaves the items' IsSelected flags as they were until
        /// UpdateItemSelectedStates runs.
        /// </summary>
        public int SelectedIndex { get; set; }
        /// <summary>
        /// Raised only when HandleDirections changes SelectedIndex during input, not by
        /// SelectFirstItem or by setting the property.
        /// </summary>
        public Action OnItemChanged { get; set; }
        public Action OnMenuBack { get; set; }
        #endregion

        #region Constructor
        public Menu( string name, GameObject parent ) : base( name, parent )
        {
            ItemRoot = new GameObject( "ItemRoot", this );
            // Registering the handler here means input reaches the menu through its own component,
            // with no call from the owner.
            AddComponent( new InputHandlerComponent( HandleInput ) );
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Places every item's Position around the menu's Position.
        /// </summary>
        public abstract void UpdateLayout( );

        /// <summary>
        /// For 4 items and SelectedIndex 2, items 0, 1 and 3 become unselected and item 2 selected.
        /// If the index is out of range, no item is selected.
        /// </summary>
        public void UpdateItemSelectedStates( )
        {
            for( int i = 0; i < ItemRoot.Children.Count; i++ )
            {
                GetItem( i ).IsSelected = ( i == SelectedIndex );
            }
        }

        public void SelectFirstItem( )
        {
            SelectedIndex = 0;
            UpdateItemSelectedStates( );
        }

        public void Show( )
        {
            for( int i = 0; i < ItemRoot.Children.Count; i++ )
            {
                GetItem( i ).Show( );
            }
        }

        public void Hide( )
        {
            for( int i = 0; i < ItemRoot.Children.Count; i++ )
            {
                GetItem( i ).Hide( );
            }
        }

        public void TransitionOn( )
        {
            for( int i = 0; i < ItemRoot.Children.Count; i++ )
            {
                GetItem( i ).TransitionOn( );
            }
        }

        public void TransitionOff( )
        {
            for( int i = 0; i < ItemRoot.Children.Count; i++ )
            {
                GetItem( i ).TransitionOff( );
            }
        }
        #endregion

        #region Protected Functions
        protected MenuItem GetItem( int index )
        {
            return (MenuItem)ItemRoot.Children[index];
        }

        /// <summary>
        /// Moves SelectedIndex (or changes the selected item's value) for the direction keys.
        /// </summary>
        protected abstract void HandleDirections( InputContext inputContext );

        /// <summary>
        /// True if any one of the key, the button or the stick value was freshly pressed, so one
        /// direction can be bound to all three inputs.
        /// </summary>
        protected bool IsSinglePress( InputContext inputContext, Keys key, Buttons button, Buttons stick )
        {
            return inputContext.IsSinglePress( key ) ||
                inputContext.IsSinglePress( button, Game.PrimaryPlayer ) ||
                inputContext.IsSinglePress( stick, Game.PrimaryPlayer );
        }
        #endregion

        #region Private Functions
        private void HandleInput( InputContext inputContext )
        {
            // The count test must come first: on an empty menu, GetItem would index past the end.
            if( ItemRoot.Children.Count == 0 || !GetItem( SelectedIndex ).IsTransitionedOn( ) )
            {
                return;
            }

            // The index is saved so a move made inside HandleDirections can be detected, whichever
            // way the subclass changes it.
            int previousIndex = SelectedIndex;
            HandleDirections( inputContext );

            if( SelectedIndex != previousIndex )
            {
                UpdateItemSelectedStates( );

                if( OnItemChanged != null )
                {
                    OnItemChanged( );
                }
            }

            // This runs after the direction handling in the same frame. Because of the else, a
            // confirm press in the same frame keeps back from firing.
            if( inputContext.IsSinglePress( Keys.Enter ) || inputContext.IsSinglePress( Buttons.A, Game.PrimaryPlayer ) )
            {
                // Items without an action, such as value items, ignore the press.
                if( GetItem( SelectedIndex ).OnClick != null )
                {
                    GetItem( SelectedIndex ).OnClick( );
                }
            }
            else if( inputContext.IsSinglePress( Keys.Escape ) || inputContext.IsSinglePress( Buttons.B, Game.PrimaryPlayer ) )
            {
                if( OnMenuBack != null )
                {
                    OnMenuBack( );
                }
            }
        }
        #endregion
    }
}
