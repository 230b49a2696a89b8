/*
 * A navigation page that ignores the hardware back button while habilitado is false, for example
 * during a sync.
 */
using Xamarin.Forms;
    
namespace PELTEVAN
{
	public class NavigationPage2 : NavigationPage
	{
		public bool habilitado;
		public NavigationPage2(Page p) : base(p)
		{
			habilitado = true;
		}

		protected override bool OnBackButtonPressed(){

			if (habilitado == false) {
				return true;
			}

			return base.OnBackButtonPressed();
		}
	}
}
