using System;
using Xamarin.Forms;
using Xunit;

namespace PELTEVAN.Tests
{
	public class Job05RegistroTests
	{
		[Fact]
		public void Registrarse_EnDosPasos_YLaCuentaNuevaIngresa()
		{
			string correo = "nuevo." + Guid.NewGuid().ToString("N").Substring(0, 8) + "@correo.example";
			using (var telefono = new Telefono(primeraVez: true))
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
				telefono.Buscar<Label>(l => l.Text == "Los correos no pueden ser iguales");

				telefono.Escribir("* Email alternativo", "otro." + correo);
				telefono.Tocar("Siguiente");
				telefono.Buscar<Button>(b => b.Text == "Enviar");
				telefono.Elegir("* Tipo de documento", "Cédula de ciudadanía");
				telefono.Escribir("* Número de documento", "80123456");
				var fecha = telefono.Buscar<DatePicker>(d => true);
				Telefono.EnPrincipal(() => fecha.Date = new DateTime(1990, 5, 20));
				telefono.Elegir("* Sexo", "MASCULINO");
				telefono.Elegir("* Ciudad de domicilio", "Medellín");
				telefono.Escribir("* Dirección", "Carrera 7 # 8-9");
				telefono.Tocar("Enviar");
				Assert.Equal("Registro realizado con éxito", Telefono.EsperarDialogo("Información").Message);
				Telefono.Responder("OK");

				telefono.IniciarSesion(correo, "Secreta1");
				telefono.EsperarPagina("Solicitudes");
				Assert.Equal("LUIS", Sesion.GetInstance().persona.nombres);
				Assert.Equal(new DateTime(1990, 5, 20), Sesion.GetInstance().persona.fechNacimiento);
			}
		}
	}
}
