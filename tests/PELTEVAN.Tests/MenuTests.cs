/*
 * Tests the menu on Bienvenido without a session. Parameter sync reports success while the server
 * runs, and a message starting with Error: once the server is stopped. Acerca de shows the version
 * text. Each dialog is answered before the next step.
 */
using Xunit;

namespace PELTEVAN.Tests
{
	public class MenuTests
	{
		[Fact]
		public void SincronizarParametros_AvisaExitoYErrorSinServidor()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.EsperarPagina("Bienvenido");
				telefono.AbrirMenu();
				Telefono.Responder("Sincronizar parámetros");
				Assert.Equal("Operación realizada con éxito.", Telefono.EsperarDialogo("Información").Message);
				Telefono.Responder("OK");
				telefono.EsperarPagina("Bienvenido");

				// The same phone is reused, so the failing sync runs with catalogs already stored
				// by the first sync. The finally brings the server back for later tests even if an
				// assertion fails.
				Servidor.Detener();
				try
				{
					telefono.AbrirMenu();
					Telefono.Responder("Sincronizar parámetros");
					Assert.StartsWith("Error:", Telefono.EsperarDialogo("Información").Message);
					Telefono.Responder("OK");
					telefono.EsperarPagina("Bienvenido");
				}
				finally
				{
					Servidor.Iniciar();
				}
			}
		}

		[Fact]
		public void AcercaDe_MuestraElTextoACERCADE()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.EsperarPagina("Bienvenido");
				telefono.AbrirMenu();
				Telefono.Responder("Acerca de...");
				Assert.StartsWith("PELTEVAN móvil, versión 1.0.", Telefono.EsperarDialogo("Información").Message);
				Telefono.Responder("OK");
			}
		}
	}
}
