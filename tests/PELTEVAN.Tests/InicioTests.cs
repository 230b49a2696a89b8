/*
 * Covers app startup. With the server stopped, a first run still reaches Bienvenido and offers a
 * menu with no session entries. Signing in, signing up and recovering are then each refused with
 * the sync error. With the server running, a first run syncs the catalogs, and the test checks
 * that a stored PROPIEDAD row keeps its null description.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace PELTEVAN.Tests
{
	public class InicioTests
	{
		[Fact]
		public void SinServidor_MuestraBienvenidoYElMenuSinSesion()
		{
			Servidor.Detener();
			// The finally restarts the server even when an assertion fails, so later tests do not
			// run against a stopped server.
			try
			{
				using (var telefono = new Telefono(primeraVez: true))
				{
					telefono.EsperarPagina("Bienvenido");
					var menu = telefono.AbrirMenu();
					Assert.Equal(new[] { "Sincronizar parámetros", "Acerca de...", "Cancelar" }, menu.Buttons);
					Telefono.Responder("Cancelar");

					// Nothing was synced, so signing in, signing up and recovering are refused.
					foreach (var boton in new[] { "Ingresar", "Registrarse", "Olvidé mi clave" })
					{
						telefono.Tocar(boton);
						Telefono.EsperarDialogo(InicioPage.MSG_ERROR_SINC);
						Telefono.Responder("OK");
					}
				}
			}
			finally
			{
				Servidor.Iniciar();
			}
		}

		[Fact]
		public void PrimeraVez_SincronizaLosCatalogos()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.EsperarPagina("Bienvenido");
				telefono.Tocar("Registrarse");
				// The registration conditions page must show both condition texts after the
				// first-run sync.
				telefono.Buscar<Label>(l => l.Text == "Condiciones de uso del servicio.");
				telefono.Buscar<Label>(l => l.Text.StartsWith("Los datos que registre"));
				// A null field of the server's rows is stored as NULL.
				Assert.Null(PeltevanDatabase.getInstance().GetTablaWhere<PROPIEDAD>("PROPIEDAD", "PRO_ID", 2).Single().PRO_DES);
			}
		}
	}
}
