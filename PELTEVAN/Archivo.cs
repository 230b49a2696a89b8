/*
 * Holds one attachment's name, size, bytes and error code, and renders a small HTML card for it
 * using the shared styles and accent helper from DocumentoFormato.
 */
using System.Net;

namespace PELTEVAN
{
    public class Archivo
    {

        public Archivo()
        {

        }

        public string nombre { get; set; }

        public long tamanio { get; set; }

		public byte[] datos { get; set; }

        public int error { get; set; }

        public string darResumen()
        {
            string s = string.Empty;

            s += "<div style='" + DocumentoFormato.CSS_BORDE + "'>"+"<div style='" + DocumentoFormato.CSS_DIV + "'>";
		

            s += "<p style='" + DocumentoFormato.CSS_TITULO + "'><b>Adjunto</b></p>";

			s += "<p><b>Nombre: </b>" + WebUtility.HtmlEncode(this.nombre) + "</p>";


            if (this.tamanio > 0)
            {

				// Size is divided by 1024 as a double and printed unrounded: 2048 gives 2 KB, 1500
				// gives 1.46484375 KB; zero or negative sizes skip the line.
				s += "<p><b>Tama" + DocumentoFormato.tilde("n") + "o: </b>" + (this.tamanio / 1024d) + " KB</p>";
			}



			s += "</div></div>";

			return s;
        }
    }
}
