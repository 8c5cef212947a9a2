/*
 * Applies a float value to a TextComponent's Alpha through the PropertySetter base's SetValue
 * override.
 */
namespace TalneTix.GameFramework
{
    public class TextAlphaSetter : PropertySetter<TextComponent, float>
    {
        public TextAlphaSetter( TextComponent target ) : base( target ) { }
        
        public override void SetValue(float value)
        {
            Target.Alpha = value;
        }
    }
}
