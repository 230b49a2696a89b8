/*
 * Carries an error code, a numeroRadicado string and an error message, with no behaviour.
 */
namespace PELTEVAN
{
	public class Respuesta
	{
		public Respuesta()
		{
		}

		public int error { get; set; }

		public string numeroRadicado { get; set; }


		public string mensajeError { get; set; }
	}
}
