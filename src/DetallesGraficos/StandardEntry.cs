/*
 * Declares three bindable properties: CornerRadius and BorderThickness are ints that default to 0,
 * and BorderColor defaults to gray. Each has a wrapper that reads and writes through GetValue and
 * SetValue, so the values can come from XAML, styles or bindings. Nothing in this class draws the
 * border.
 */
using Xamarin.Forms;

namespace bAccessPhone.DetallesGraficos
{
    /// <summary>
    /// An Entry whose border (radius, thickness, colour) the platform renderer draws.
    /// </summary>
    public class StandardEntry : Entry
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(StandardEntry), 0);
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(int), typeof(StandardEntry), 0);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(StandardEntry), Color.Gray);

        public int CornerRadius
        {
            get => (int)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public int BorderThickness
        {
            get => (int)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
    }
}
