using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalneTix.GameFramework
{
    /// <summary>
    /// Items in rows of RowSize, filling RowCount rows; each item is centred in its cell of the
    /// Size area centred on Position. The direction keys move the selection and stop at the edges.
    /// </summary>
    public class GridMenu : Menu
    {
        #region Declarations
        public Vector2 Size { get; set; }
        public int RowSize { get; set; }
        public int RowCount { get; set; }
        #endregion

        #region Constructor
        public GridMenu( GameObject parent ) : base( "GridMenu", parent )
        {
        }
        #endregion

        #region Public Functions
        public override void UpdateLayout( )
        {
            Vector2 cellSize = Size / new Vector2( RowSize, RowCount );
            Vector2 topLeft = Position - Size / 2;

            for( int i = 0; i < ItemRoot.Children.Count; i++ )
            {
                Vector2 cell = new Vector2( i % RowSize, i / RowSize );
                GetItem( i ).Position = topLeft + ( cell + new Vector2( 0.5f ) ) * cellSize;
            }
        }
        #endregion

        #region Protected Functions
        protected override void HandleDirections( InputContext inputContext )
        {
            int column = SelectedIndex % RowSize;

            if( IsSinglePress( inputContext, Keys.Left, Buttons.DPadLeft, Buttons.LeftThumbstickLeft ) && column > 0 )
            {
                SelectedIndex--;
            }
            else if( IsSinglePress( inputContext, Keys.Right, Buttons.DPadRight, Buttons.LeftThumbstickRight ) &&
                column < RowSize - 1 && SelectedIndex + 1 < ItemRoot.Children.Count )
            {
                SelectedIndex++;
            }
            else if( IsSinglePress( inputContext, Keys.Up, Buttons.DPadUp, Buttons.LeftThumbstickUp ) && SelectedIndex >= RowSize )
            {
                SelectedIndex -= RowSize;
            }
            else if( IsSinglePress( inputContext, Keys.Down, Buttons.DPadDown, Buttons.LeftThumbstickDown ) &&
                SelectedIndex + RowSize < ItemRoot.Children.Count )
            {
                SelectedIndex += RowSize;
            }
        }
        #endregion
    }
}
