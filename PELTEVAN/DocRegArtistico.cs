/*
 * Builds the HTML summary for an artistic work registration. It writes a boxed "Obra" block with
 * title, year, state, description, optional filing data and fixed work-character values. It then
 * adds an "Autor" block filled by the author's own darResumen, and finally the attached file's
 * summary when one exists.
 */
using System;
using System.Net;

namespace PELTEVAN
{
    public class DocRegArtistico : DocumentoFormato
    {
        public DocRegArtistico(){}

        public String titulo { get; set; }
        public String anio { get; set; }
        public String registroContrato { get; set; }
        public ELEMENTO estadoPub { get; set; }
        public Persona autor { get; set; }

        public override string darResumen(int tipo)
        {
            string html = string.Empty;
            // These three values are fixed literals, uppercased and written without HTML encoding,
            // unlike the fields taken from the object.
            string calidad = "En nombre propio".ToUpper();
            string participacion = "obra individual".ToUpper();
            string origen = "obra originaria".ToUpper();

            html += "<div style='" + CSS_BORDE + "'>";
            html += "<div style='" + CSS_DIV + "'>";

            html += "<p style='" + CSS_TITULO + "'><b>Obra</b></p>";
            // Prefixing string.Empty turns a null titulo into "" before ToUpper, so a missing
            // title prints blank instead of throwing.
            html += "<p><b>T" + acento("i") + "tulo: </b>" + WebUtility.HtmlEncode((string.Empty + this.titulo).ToUpper()) + "</p>";
            html += "<p><b>A" + tilde("n") + "o: </b>" + WebUtility.HtmlEncode(this.anio) + "</p>";// ano artistico
            // estadoPub must be set, because its ELE_NOM is read without a null check.
            html += "<p><b>Estado: </b>" + WebUtility.HtmlEncode(string.Empty + this.estadoPub.ELE_NOM) + "</p>";
            html += "<p><b>Descripci" + acento("o") + "n: </b>" + WebUtility.HtmlEncode((string.Empty + this.descripcion).ToUpper()) + "</p>";
            html += "<p><b>Calidad representante: </b>" + calidad + "</p>";
            html += "<p><b>Car" + acento("a") + "cter de la Obra: </b></p>";
            // A fechaRadicado of 0 is the constructor default and means no filing date, so the
            // line is left out.
            if (fechaRadicado > 0)
            {
                html += "<p><b>Fecha radicado: </b>" + darFechaRadicado() + "</p>";
            }
            if (numeroRadicado.Length > 0)
            {
                html += "<p><b>N" + acento("u") + "mero radicado: </b>" + WebUtility.HtmlEncode(numeroRadicado) + "</p>";
            }
            html += "<ul>";
            html += "<li><b>Por participaci" + acento("o") + "n de autores: </b>" + participacion + "</li>";
            html += "<li><b>Por su origen: </b>" + origen + "</li>";
            html += "</ul>";

            html += "</div>";
            html += "</div>";

            html += "<div style='" + CSS_BORDE + "'>";
            html += "<div style='" + CSS_DIV + "'>";
            html += "<p style='" + CSS_TITULO + "'><b>Autor</b></p>";
            // Unlike the role blocks in the audiovisual summary, autor has no null check here and
            // must be assigned.
            html += autor.darResumen(1);
            html += "</div>";
            html += "</div>";

            if (this.archivo != null) html += archivo.darResumen();
            return html;
        }
    }
}
