/*
 * Describes a registered work with title, year, contract, number, type and author, and overrides
 * darResumen to render an HTML card from it using the base class's styles, accent helpers and
 * radicado fields.
 */
using System.Net;

namespace PELTEVAN
{
	public class Registro:DocumentoFormato
	{

		public Registro()
		{
		}

		public string titulo{ get; set; }



		public string anio { get; set; }

        public string registroContrato { get; set; }

        public string numeroRegistro { get; set; }

		public int tipoRegistro { get; set; }

        public Persona autor { get; set; }

		/// <summary>
		/// The tipo argument does not change the output here.
		/// </summary>
		public override string darResumen(int tipo)
		{
			string s = string.Empty;

			s += "<div style='" + CSS_BORDE + "'>"+"<div style='" + CSS_DIV + "'>";
		

			s += "<p style='" + CSS_TITULO + "'><b>Obra</b></p>";

			s += "<p><b>T" + acento("i") + "tulo: </b>" + WebUtility.HtmlEncode(this.titulo) + "</p>";

			s += "<p><b>A" + tilde("n") + "o: </b>" + WebUtility.HtmlEncode(this.anio) + "</p>";

			s += "<p><b>Registro contrato: </b>" + WebUtility.HtmlEncode(this.registroContrato) + "</p>";

			// The date line appears only for a positive fechaRadicado, and its text comes from
			// darFechaRadicado.
			if (this.fechaRadicado > 0)
			{
				s += "<p><b>Fecha radicado: </b>" + darFechaRadicado() + "</p>";
			}

			// The number line is added only when numeroRadicado is non-empty.
			if (this.numeroRadicado.Length > 0)
			{
				s += "<p><b>N" + acento("u") + "mero radicado: </b>" + WebUtility.HtmlEncode(this.numeroRadicado) + "</p>";
			}

			s += "<p><b>Descripci" + acento("o") + "n: </b>" + WebUtility.HtmlEncode(this.descripcion) + "</p>";          

			return s;
		}
	}
}
