using Xamarin.Forms;
using Xunit;

namespace PELTEVAN.Tests
{
	public class Job01InicioTests
	{
		[Fact]
		public void SinServidor_MuestraBienvenidoYElMenuSinSesion()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.EsperarPagina("Bienvenido");
				var menu = telefono.AbrirMenu();
				Assert.Equal(new[] { "Sincronizar parámetros", "Acerca de...", "Cancelar" }, menu.Buttons);
				Telefono.Responder("Cancelar");
			}
		}
	}
}
