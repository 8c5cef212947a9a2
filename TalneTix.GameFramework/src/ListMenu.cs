using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Items stacked top to bottom, the whole column centred on Position. Up and down move the
    /// selection and wrap around; left and right decrement and increment the selected item.
    /// </summary>
    public class ListMenu : Menu
    {
        #region Constructor
        public ListMenu( GameObject parent ) : base( "ListMenu", parent )
        {
        }
        #endregion

        #region Public Functions
        public override void UpdateLayout( )
        {
            float height = 0;

            for( int i = 0; i < ItemRoot.Children.Count; i++ )
            {
                height += GetItem( i ).Size.Y;
            }

            float y = Position.Y - height / 2;

            for( int i = 0; i < ItemRoot.Children.Count; i++ )
            {
                GetItem( i ).Position = new Vector2( Position.X, y );
                y += GetItem( i ).Size.Y;
            }
        }
        #endregion

        #region Protected Functions
        protected override void HandleDirections( InputContext inputContext )
        {
            int count = ItemRoot.Children.Count;

            if( IsSinglePress( inputContext, Keys.Up, Buttons.DPadUp, Buttons.LeftThumbstickUp ) )
            {
                SelectedIndex = ( SelectedIndex + count - 1 ) % count;
            }
            else if( IsSinglePress( inputContext, Keys.Down, Buttons.DPadDown, Buttons.LeftThumbstickDown ) )
            {
                SelectedIndex = ( SelectedIndex + 1 ) % count;
            }
            else if( IsSinglePress( inputContext, Keys.Left, Buttons.DPadLeft, Buttons.LeftThumbstickLeft ) )
            {
                GetItem( SelectedIndex ).Decrement( );
            }
            else if( IsSinglePress( inputContext, Keys.Right, Buttons.DPadRight, Buttons.LeftThumbstickRight ) )
            {
                GetItem( SelectedIndex ).Increment( );
            }
        }
        #endregion
    }
}
