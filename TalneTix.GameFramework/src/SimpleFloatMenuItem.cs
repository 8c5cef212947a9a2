/*
 * Menu entry holding a float that Increment and Decrement step by ValueIncrement. Each new value
 * is snapped to a multiple of that step, clamped to MinValue..MaxValue, and shown as the original
 * label followed by a percentage. OnChanged fires only when the stored value actually changes.
 */
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
    public class SimpleFloatMenuItem : SimpleMenuItem
    {
        private float m_Value;
        private string m_OriginalLabel = "";
        public float MaxValue = 1f;
        public float MinValue;
        public System.Action<float> OnChanged;
        /// <summary>
        /// If snapping and clamping leave the value unchanged, neither the display nor OnChanged is
        /// touched.
        /// </summary>
        public float Value
        {
            get
            {
                return this.m_Value;
            }
            set
            {
                if (this.SetValueSafe(value))
                {
                    this.UpdateValueDisplay();
                    if (this.OnChanged != null)
                    {
                        this.OnChanged(this.m_Value);
                    }
                }
            }
        }
        public float ValueIncrement = 0.1f;
        public SimpleFloatMenuItem(Menu parent, string label) : base(parent, label, null)
        {
            this.m_OriginalLabel = label;
            // m_Value starts at 0 without passing through SetValueSafe, so the first display reads
            // the label followed by "0%".
            this.UpdateValueDisplay();
        }
        public override void Increment()
        {
            this.Value += this.ValueIncrement;
            base.Increment();
        }
        public override void Decrement()
        {
            this.Value -= this.ValueIncrement;
            base.Decrement();
        }
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        private bool SetValueSafe(float newValue)
        {
            float oldValue = this.m_Value;
            // Snap first, then clamp, e.g. 0.34 with a step of 0.1 rounds 3.4 to 3, giving about
            // 0.3. A bound that is not a multiple of the step can still be reached through the
            // clamp.
            newValue = (float)System.Math.Round(newValue / this.ValueIncrement) * this.ValueIncrement;
            newValue = MathHelper.Clamp(newValue, this.MinValue, this.MaxValue);
            if (newValue != oldValue)
            {
                this.m_Value = newValue;
                return true;
            }
            return false;
        }
        private void UpdateValueDisplay()
        {
            this.m_Text.TextBuilder.Length = 0;
            this.m_Text.TextBuilder.Append(this.m_OriginalLabel);
            // Value is treated as a fraction, e.g. 0.3 shows as 30; the number is appended
            // straight after the label with no separator.
            int percent = (int)System.Math.Round(this.Value * 100f);
            this.m_Text.TextBuilder.Append(percent);
            this.m_Text.TextBuilder.Append("%");
        }
    }
}
