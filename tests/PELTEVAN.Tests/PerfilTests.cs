/*
 * Tests the profile update form after login. The form must load the seeded person's fields, refuse
 * an empty address, and accept an update that changes the city and the newsletter switch. The
 * update must be stored locally and come back after logging in again, and a home country without
 * cities must also be accepted. The server is reset before the test and again in finally, because
 * the update changes the seeded person that other tests rely on.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace PELTEVAN.Tests
{
	public class PerfilTests
	{
		[Fact]
		public void ActualizarDatosPersonales_MuestraEnviaYGuarda()
		{
			Servidor.Reiniciar();
			try
			{
				using (var telefono = new Telefono(primeraVez: true))
				{
					telefono.IniciarSesion(Servidor.CORREO, Servidor.CLAVE);
					telefono.EsperarPagina("Solicitudes");
					telefono.AbrirMenu();
					Telefono.Responder(App.LBL_BTN_ACTUALIZAR);
					var pagina = telefono.EsperarPagina("Actualizar datos");
					var vistas = Telefono.Vistas(pagina).ToList();
					// Both helpers read from the view list taken once, so they see the values as
					// loaded, before any edit below.
					Func<string, string> texto = placeholder => vistas.OfType<Entry>().Single(e => e.Placeholder == placeholder).Text;
					Func<string, string> elegido = titulo => vistas.OfType<Picker>().Single(p => p.Title == titulo).SelectedItem as string;
					Assert.Equal(Servidor.CORREO, texto("* Email"));
					Assert.Equal("arojas@otro.example", texto("* Email alternativo"));
					Assert.Equal("ANA MARÍA", texto("* Nombres"));
					Assert.Equal("52123456", texto("* Número de documento"));
					Assert.Equal("Colombiano", elegido("* Nacionalidad"));
					Assert.Equal("Cédula de ciudadanía", elegido("* Tipo de documento"));
					Assert.Equal("FEMENINO", elegido("* Sexo"));
					Assert.Equal("Colombia", elegido("* País de domicilio"));
					Assert.Equal("Bogotá", elegido("* Ciudad de domicilio"));
					Assert.Equal(new DateTime(1985, 3, 14), vistas.OfType<DatePicker>().Single().Date);

					telefono.Escribir("* Dirección", "");
					// The city is changed while the form is still invalid, so the later successful
					// update must still carry this choice.
					telefono.Elegir("* Ciudad de domicilio", "Cali");
					telefono.Tocar("Actualizar");
					Assert.Equal("Por favor revise los campos", Telefono.EsperarDialogo("Información").Message);
					Telefono.Responder("OK");
					telefono.Buscar<Label>(l => l.Text == "Este campo es requerido");

					telefono.Escribir("* Dirección", "Avenida 68 # 1-2");
					var boletin = telefono.Buscar<Switch>(s => true);
					Telefono.EnPrincipal(() => boletin.IsToggled = false);
					telefono.Tocar("Actualizar");
					Assert.Equal("Modificación realizada con éxito", Telefono.EsperarDialogo("Información").Message);
					Telefono.Responder("OK");
					telefono.EsperarPagina("Solicitudes");
					var guardada = PeltevanDatabase.getInstance().GetTabla<Persona>("Persona", null).Single();
					Assert.Equal("Avenida 68 # 1-2", guardada.direccion);
					// The city is stored by its catalog key as a string, not by its name.
					Assert.Equal("3", guardada.lugar);

					telefono.AbrirMenu();
					Telefono.Responder(App.LBL_BTN_CERRAR);
					// Signing out empties the local Persona table, as SesionTests checks, so these
					// values after signing in again come back from the server.
					telefono.IniciarSesion(Servidor.CORREO, Servidor.CLAVE);
					telefono.EsperarPagina("Solicitudes");
					Assert.Equal("Avenida 68 # 1-2", Sesion.GetInstance().persona.direccion);
					Assert.Equal("3", Sesion.GetInstance().persona.lugar);

					// The stored choice of no newsletter shows; a home country without cities needs none.
					telefono.AbrirMenu();
					Telefono.Responder(App.LBL_BTN_ACTUALIZAR);
					telefono.EsperarPagina("Actualizar datos");
					// The stored newsletter choice, off, must show when the form opens again.
					Assert.False(telefono.Buscar<Switch>(s => true).IsToggled);
					telefono.Elegir("* País de domicilio", "Venezuela");
					telefono.Tocar("Actualizar");
					Assert.Equal("Modificación realizada con éxito", Telefono.EsperarDialogo("Información").Message);
					Telefono.Responder("OK");
					telefono.EsperarPagina("Solicitudes");
				}
			}
			finally
			{
				// The reset in finally returns the seeded person to its original data even when
				// the test fails.
				Servidor.Reiniciar();
			}
		}
	}
}
