/*
 * Tests sign-up in two steps. PasoUno goes through the conditions and step 1, including a refused
 * alternative email that equals the main one. It then fills step 2 except the birth date and the
 * city. Each test uses a freshly generated email, so repeated runs do not collide with an account
 * already registered. One test checks the birth date rule and then signs in with the new account;
 * the other picks a country without cities.
 */
using System;
using Xamarin.Forms;
using Xunit;

namespace PELTEVAN.Tests
{
	public class RegistroTests
	{
		/// <summary>From the login page through the conditions and step 1, with one mistake the form catches.</summary>
		static void PasoUno(Telefono telefono, string correo)
		{
			telefono.EsperarPagina("Bienvenido");
			telefono.Tocar("Registrarse");
			telefono.Tocar("Aceptar");
			telefono.EsperarPagina("Registro");
			telefono.Escribir("* Email", correo);
			telefono.Escribir("* Clave", "Secreta1");
			telefono.Escribir("* Confirmación clave", "Secreta1");
			telefono.Escribir("* Email alternativo", correo);
			telefono.Escribir("* Nombres", "Luis");
			telefono.Escribir("* Primer apellido", "Gómez");
			telefono.Tocar("Siguiente");
			Telefono.EsperarDialogo("Información");
			Assert.Equal("Por favor revise los campos", Forms.Dialogs[0].Message);
			Telefono.Responder("OK");
			// The equal-emails error appears as a label on the form, besides the generic dialog.
			telefono.Buscar<Label>(l => l.Text == "Los correos no pueden ser iguales");

			telefono.Escribir("* Email alternativo", "otro." + correo);
			telefono.Tocar("Siguiente");
			telefono.Buscar<Button>(b => b.Text == "Enviar");
			telefono.Elegir("* Tipo de documento", "Cédula de ciudadanía");
			telefono.Escribir("* Número de documento", "80123456");
			telefono.Elegir("* Sexo", "MASCULINO");
			telefono.Escribir("* Dirección", "Carrera 7 # 8-9");
		}

		static string CorreoNuevo()
		{
			// The N format has no hyphens, so the first 8 characters are hex digits that make each
			// address distinct across runs.
			return "nuevo." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@correo.example";
		}

		static void FechaDeNacimiento(Telefono telefono, DateTime fecha)
		{
			var selector = telefono.Buscar<DatePicker>(d => true);
			// The date is set on the control directly, on the main thread, rather than through the
			// picker dialog.
			Telefono.EnPrincipal(() => selector.Date = fecha);
		}

		[Fact]
		public void Registrarse_EnDosPasos_YLaCuentaNuevaIngresa()
		{
			string correo = CorreoNuevo();
			using (var telefono = new Telefono(primeraVez: true))
			{
				PasoUno(telefono, correo);
				// Here a city is chosen; the other test instead picks a country with no cities and
				// chooses none.
				telefono.Elegir("* Ciudad de domicilio", "Medellín");
				// The birth date left at today is refused.
				telefono.Tocar("Enviar");
				Assert.Equal("Por favor revise los campos", Telefono.EsperarDialogo("Información").Message);
				Telefono.Responder("OK");
				telefono.Buscar<Label>(l => l.Text == "La fecha debe ser menor a la actual");

				FechaDeNacimiento(telefono, new DateTime(1990, 5, 20));
				telefono.Tocar("Enviar");
				Assert.Equal("Registro realizado con éxito", Telefono.EsperarDialogo("Información").Message);
				Telefono.Responder("OK");

				telefono.IniciarSesion(correo, "Secreta1");
				telefono.EsperarPagina("Solicitudes");
				// The typed name Luis comes back as LUIS, and the birth date set before sending
				// comes back as the person's fechNacimiento.
				Assert.Equal("LUIS", Sesion.GetInstance().persona.nombres);
				Assert.Equal(new DateTime(1990, 5, 20), Sesion.GetInstance().persona.fechNacimiento);
			}
		}

		[Fact]
		public void Registrarse_ConPaisDeDomicilioSinCiudades()
		{
			using (var telefono = new Telefono(primeraVez: true))
			{
				PasoUno(telefono, CorreoNuevo());
				FechaDeNacimiento(telefono, new DateTime(1988, 11, 2));
				telefono.Elegir("* País de domicilio", "Venezuela");
				telefono.Tocar("Enviar");
				Assert.Equal("Registro realizado con éxito", Telefono.EsperarDialogo("Información").Message);
				Telefono.Responder("OK");
			}
		}
	}
}
