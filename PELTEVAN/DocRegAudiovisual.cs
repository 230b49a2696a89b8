/*
 * Builds the HTML summary for an audiovisual work registration. A boxed "Obra" block holds title,
 * year, genre, duration, a fixed representative quality and format, an optional filing date and
 * number, and the synopsis taken from the inherited descripcion. Separate boxed blocks follow for
 * director, producer, screenwriter, musician and illustrator, then one block per actor, then the
 * attached file summary when present. Every block uses the shared CSS constants and title style
 * from DocumentoFormato.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace PELTEVAN
{
    public class DocRegAudiovisual : DocumentoFormato
    {
        public DocRegAudiovisual(){}

        public String titulo { get; set; }
        public String anio { get; set; }
        public ELEMENTO genero { get; set; }
        public String registroContrato { get; set; }
        public String duracion { get; set; }
        public Persona autor { get; set; }
        public Persona guionista { get; set; }
        public Persona director { get; set; }
        public Persona productor { get; set; }
        public Persona musico { get; set; }
        public Persona dibujante { get; set; }
        public List<Persona> actores { get; set; }
        public PAISES paisOrigen { get; set; }

        public override string darResumen(int tipo)
        {
            string html = string.Empty;
            string calidad = "En nombre propio".ToUpper();

            html += "<div style='" + CSS_BORDE + "'>";
            html += "<div style='" + CSS_DIV + "'>";

            html += "<p style='" + CSS_TITULO + "'><b>Obra</b></p>";
            html += "<p><b>T" + acento("i") + "tulo: </b>" + WebUtility.HtmlEncode((string.Empty + this.titulo).ToUpper()) + "</p>";
            html += "<p><b>A" + tilde("n") + "o: </b>" + WebUtility.HtmlEncode(this.anio) + "</p>";
            // genero must be non-null because its ELE_NOM is read directly; the string.Empty
            // prefix only covers a null name.
            html += "<p><b>G" + acento("e") + "nero: </b>" + WebUtility.HtmlEncode(string.Empty + this.genero.ELE_NOM) + "</p>";
            html += "<p><b>Duraci" + acento("o") + "n: </b>" + WebUtility.HtmlEncode(this.duracion) + "</p>";
            html += "<p><b>Calidad representante: </b>" + calidad + "</p>";
            // The format is always the literal VIDEO and is not read from any field.
            html += "<p><b>Formato: </b>VIDEO</p>";
            if (fechaRadicado > 0)
            {
                html += "<p><b>Fecha radicado: </b>" + darFechaRadicado() + "</p>";
            }
            // numeroRadicado starts as String.Empty from the base constructor; assigning null to
            // it would make this Length check throw.
            if (numeroRadicado.Length > 0)
            {
                html += "<p><b>N" + acento("u") + "mero radicado: </b>" + WebUtility.HtmlEncode(numeroRadicado) + "</p>";
            }
            // The synopsis is the base descripcion, uppercased after a null-safe concatenation.
            html += "<p><b>Sinopsis: </b>" + WebUtility.HtmlEncode((string.Empty + this.descripcion).ToUpper()) + "</p>";
            

            html += "</div>";
            html += "</div>";
            
            html += "<div style='" + CSS_BORDE + "'>";
            html += "<div style='" + CSS_DIV + "'>";
            // The Director heading and its box are written even when director is null, leaving an
            // empty titled block; the same holds for the next four roles.
            html += "<p style='" + CSS_TITULO + "'><b>Director</b></p>";
            if (director != null)
            {
                // Director and producer are rendered with argument 1, while screenwriter, musician
                // and illustrator below use 2.
                html += director.darResumen(1);
            }
            html += "</div>";
            html += "</div>";

            html += "<div style='" + CSS_BORDE + "'>";
            html += "<div style='" + CSS_DIV + "'>";
            html += "<p style='" + CSS_TITULO + "'><b>Productor</b></p>";
            if (productor != null)
            {
                html += productor.darResumen(1);
            }
            html += "</div>";
            html += "</div>";

            html += "<div style='" + CSS_BORDE + "'>";
            html += "<div style='" + CSS_DIV + "'>";
            html += "<p style='" + CSS_TITULO + "'><b>Guionista</b></p>";
            if (guionista != null)
            {
                html += guionista.darResumen(2);
            }
            html += "</div>";
            html += "</div>";

            html += "<div style='" + CSS_BORDE + "'>";
            html += "<div style='" + CSS_DIV + "'>";
            html += "<p style='" + CSS_TITULO + "'><b>M" + acento("u") + "sico</b></p>";
            if (musico != null)
            {
                html += musico.darResumen(2);
            }
            html += "</div>";
            html += "</div>";

            html += "<div style='" + CSS_BORDE + "'>";
            html += "<div style='" + CSS_DIV + "'>";
            html += "<p style='" + CSS_TITULO + "'><b>Dibujante</b></p>";
            if (dibujante != null)
            {
                html += dibujante.darResumen(2);
            }
            html += "</div>";
            html += "</div>";

            // A null list adds no actor blocks, and an empty list likewise adds none.
            if (actores != null)
            {
                // Actor headings are numbered from 1 in list order, so three actors give Actor #1,
                // #2 and #3; each element must be non-null since its fields are read directly.
                int count = 1;
                foreach (Persona act in actores)
                {
                    String add = string.Empty;
                    add += "<div style='" + CSS_BORDE + "'>";
                    add += "<div style='" + CSS_DIV + "'>";
                    add += "<p style='" + CSS_TITULO + "'><b>Actor #" + count + "</b></p>";
                    // Actors are written inline with only their names and both surnames,
                    // HTML-encoded, instead of through Persona.darResumen.
                    add += "<p><b>Nombres: </b>" + WebUtility.HtmlEncode(string.Empty + act.nombres) + "</p>";
                    add += "<p><b>1er apellido: </b>" + WebUtility.HtmlEncode(string.Empty + act.apellido1) + "</p>";
                    add += "<p><b>2do apellido: </b>" + WebUtility.HtmlEncode(string.Empty + act.apellido2) + "</p>";
                    add += "</div>";
                    add += "</div>";
                    html += add;

                    count += 1;

                }
            }
            // The file summary comes last, after all actor blocks.
            if (this.archivo != null) html += archivo.darResumen();
            return html;
        }
    }
}
