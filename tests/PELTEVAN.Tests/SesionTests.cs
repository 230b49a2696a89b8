/*
 * Tests the session. A stored login reopens on Solicitudes, where ? gives the help text. The sync
 * entry reloads the list without duplicates and reports an error when the server is down.
 * AgregarSolicitud inserts requests by fechaRadicado, newest first. Signing out clears the stored
 * person and the session menu entries.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace PELTEVAN.Tests
{
	public class SesionTests
	{
		[Fact]
		public void UsuarioQueVuelve_AbreEnSolicitudesConSuAyuda()
		{
			Servidor.Reiniciar();
			// The first phone only signs in and is disposed. The second, created without
			// primeraVez, starts from what the first left stored.
			using (var telefono = new Telefono(primeraVez: true))
				telefono.IniciarSesion(Servidor.CORREO, Servidor.CLAVE);
			using (var telefono = new Telefono())
			{
				telefono.EsperarPagina("Solicitudes");
				// Four is the seeded count, which the reset above guarantees.
				Assert.Equal(4, IngresoTests.Lista(telefono).Count);
				telefono.Tocar("?");
				Assert.StartsWith("Toque una solicitud", Telefono.EsperarDialogo("Información").Message);
				Telefono.Responder("OK");
			}
		}

		[Fact]
		public void ActualizarSolicitudes_RecargaSinRepetir()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.IniciarSesion(Servidor.CORREO, Servidor.CLAVE);
				telefono.EsperarPagina("Solicitudes");
				int antes = IngresoTests.Lista(telefono).Count;
				// The request is filed straight on the server, so the app sees it only after the
				// sync from the menu.
				string radicado = Servidor.Radicar("Desde otro equipo");
				telefono.AbrirMenu();
				Telefono.Responder(App.LBL_BTN_SINCRONIZAR);
				telefono.EsperarPagina("Solicitudes");
				var lista = IngresoTests.Lista(telefono);
				Assert.Equal(antes + 1, lista.Count);
				Assert.Equal(radicado, lista[0].numeroRadicado);
				// A distinct count equal to the full count shows the reload replaced the list
				// rather than adding to it.
				Assert.Equal(lista.Count, lista.Select(s => s.numeroRadicado).Distinct().Count());

				// A list the server could not give is not shown as complete.
				Servidor.Detener();
				try
				{
					telefono.AbrirMenu();
					Telefono.Responder(App.LBL_BTN_SINCRONIZAR);
					Assert.Equal("Se presentó un error, intente nuevamente", Telefono.EsperarDialogo("Información").Message);
					Telefono.Responder("OK");
					telefono.EsperarPagina("Solicitudes");
				}
				finally
				{
					Servidor.Iniciar();
				}
			}
		}

		[Fact]
		public void AgregarSolicitud_MantieneLaMasNuevaPrimero()
		{
			Servidor.Reiniciar();
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.IniciarSesion(Servidor.CORREO, Servidor.CLAVE);
				telefono.EsperarPagina("Solicitudes");
				Telefono.EnPrincipal(() =>
				{
					var inicio = InicioPage.GetPage();
					// Insertion goes by fechaRadicado, newest first. 1 lands last and
					// 1800000000000 first, while 1748822400000 falls between the seeded
					// 2025-000187 and 2025-000142, so its place depends on the seed's values.
					inicio.AgregarSolicitud(new Registro { numeroRadicado = "antigua", fechaRadicado = 1 });
					inicio.AgregarSolicitud(new Registro { numeroRadicado = "igual", fechaRadicado = 1748822400000 });
					inicio.AgregarSolicitud(new Registro { numeroRadicado = "nueva", fechaRadicado = 1800000000000 });
				});
				Assert.Equal(new[] { "nueva", "2025-000187", "igual", "2025-000142", "2025-000101", "2024-000977", "antigua" },
					IngresoTests.Lista(telefono).Select(s => s.numeroRadicado));
			}
		}

		[Fact]
		public void CerrarSesion_VuelveABienvenidoSinPersona()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				telefono.IniciarSesion(Servidor.CORREO, Servidor.CLAVE);
				telefono.EsperarPagina("Solicitudes");
				telefono.AbrirMenu();
				Telefono.Responder(App.LBL_BTN_CERRAR);
				telefono.EsperarPagina("Bienvenido");
				// Signing out deletes the stored Persona rows.
				Assert.Empty(PeltevanDatabase.getInstance().GetTabla<Persona>("Persona", null));
				// The menu goes back to the three entries offered without a session.
				Assert.Equal(new[] { "Sincronizar parámetros", "Acerca de...", "Cancelar" }, telefono.AbrirMenu().Buttons);
				Telefono.Responder("Cancelar");
			}
		}
	}
}
