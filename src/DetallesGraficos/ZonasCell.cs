/*
 * List cell showing each item's Descripcion as left-aligned black text at size 14.
 */
using Xamarin.Forms;

namespace bAccessPhone.DetallesGraficos
{
    class ZonasCell : ViewCell
    {
        public ZonasCell()
        {
            Label lblZonasCell = new Label { FontSize = 14, FontAttributes = FontAttributes.None, TextColor = Color.Black };
            lblZonasCell.HorizontalOptions = LayoutOptions.Start;
            // Bound by property name, so items without a Descripcion property show an empty label;
            // CZonas and CPuertas both have one.
            lblZonasCell.SetBinding(Label.TextProperty, "Descripcion");


            StackLayout horizontalZonasLayout = new StackLayout { Children = { lblZonasCell }, Orientation = StackOrientation.Horizontal };


            // A vertical stack wraps the horizontal row, so further lines can be added below
            // without changing the row.
            this.View = new StackLayout { Children = { horizontalZonasLayout }, Orientation = StackOrientation.Vertical };
        }
    }

}
