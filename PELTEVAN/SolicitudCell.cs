/*
 * Builds a list cell that shows a 40x40 icon next to a vertical stack. The stack has the title on
 * top and, below it, a row with the filing label on the left and the status label on the right.
 * All content comes from bindings to the row item's properties by name: ImageIcon, titulo,
 * RadicadoLabel, TextoEstado and ColorTexto. The status text and its color both bind to the item,
 * so each row can color its own status.
 */
using Xamarin.Forms;

namespace PELTEVAN
{
	public class SolicitudCell : ViewCell
	{
		public SolicitudCell ()
		{
				var image = new Image { 
					HorizontalOptions = LayoutOptions.Start,
					WidthRequest=40,
					HeightRequest=40
				};
				image.SetBinding(Image.SourceProperty, new Binding("ImageIcon"));
			
				var nameLayout = CreateNameLayout ();
				
				View = new StackLayout {
					Padding = 5,
					Spacing = 10,
					Orientation = StackOrientation.Horizontal,
					Children = {
						image, 
						nameLayout
					}
				};
		}
		/// <summary>
		/// Static because it only builds and binds new views and uses no instance state.
		/// </summary>
		static StackLayout CreateNameLayout ()
		{
		var titulo = new Label {
				FontSize = Device.GetNamedSize (NamedSize.Large, typeof(Label)),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			titulo.SetBinding (Label.TextProperty, "titulo");
			
			
			var radicado = new Label {
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				XAlign = TextAlignment.Start
			};
			// Starts at the left and expands; estado pushes to the right edge with EndAndExpand.
			radicado.SetBinding (Label.TextProperty, "RadicadoLabel");

			var estado = new Label {
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof(Label)),
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.End,
				XAlign = TextAlignment.End,
				YAlign = TextAlignment.End
			};
			estado.SetBinding (Label.TextProperty, "TextoEstado");
			estado.SetBinding (Label.TextColorProperty, "ColorTexto");
				
			
			return new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Children =
				{
					titulo,
					
					new StackLayout
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Orientation = StackOrientation.Horizontal,
						Children =
						{
							radicado,
							estado
						}
					}
				}
				
			};
		}
	}

}
