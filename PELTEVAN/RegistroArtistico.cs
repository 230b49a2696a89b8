/*
 * Builds the artwork registration form on top of SolRegistro: a title entry, a creation-year
 * picker, a state picker filled from database elements and a description editor, each wrapped in
 * EntryHelp for validation and help. GetPage creates the page, stores it in the static instance
 * field and starts it with either a new or an existing DocRegArtistico. actualizarFormulario
 * copies a document into the controls, and actualizarDocumento copies the controls back into the
 * document. The contract field, buttons and form container come from the base class.
 */
using System;

using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using PELTEVAN;

namespace PELTEVAN
{
    public class RegistroArtistico : SolRegistro 
    {
        public static RegistroArtistico instance = null;
        //campos
        Editor editDescr;

        Entry editTitulo;
        Picker pickerAnio,pickerEstadoObra;

        EntryHelp entryDescripcion;

        /// <summary>
        /// Kept after construction so actualizarDocumento can map the selected name back to its
        /// ELEMENTO.
        /// </summary>
        public List<ELEMENTO> listCLASEOBRA;
     
        int anioActual;

        public RegistroArtistico() : base("Registro Fotográfico", "TERMINOS_ARTISTICO")
        {
            #region campos
            pickerAnio = new Picker { Title = "* Año de creación", VerticalOptions = LayoutOptions.CenterAndExpand};

            anioActual = DateTime.Now.Year;
            // Offers the current year and the 80 before it, oldest first: 81 items in all.
            for (int i = anioActual - 80; i <= anioActual; i++) {
                pickerAnio.Items.Add("" + i);
            }

            pickerEstadoObra = new Picker { Title = "* Estado", VerticalOptions= LayoutOptions.CenterAndExpand};

            PeltevanDatabase db = PeltevanDatabase.getInstance ();
            listCLASEOBRA = db.GetElementosPorPropiedad<ELEMENTO> ("CLASE DE OBRA");

            // Items are the element names in database order; selection is later resolved back by
            // comparing names.
            foreach (ELEMENTO elemento in listCLASEOBRA) {
                pickerEstadoObra.Items.Add (elemento.ELE_NOM);
            }

            editDescr = new Editor { Text = string.Empty, HeightRequest = (App.lineHeight * 10) };

            editTitulo = new Entry { Placeholder = "* Título de la obra" };
            EntryHelp entryTitulo = new EntryHelp(this, editTitulo, true);
            entryTitulo.upperCase = true;
            // Uppercasing and length limits are set on both text wrappers before they are placed
            // in the layout.
            entryTitulo.setMaxSize(100);
            entryDescripcion = new EntryHelp(this, editDescr, "En este campo debe realizar una breve descripción de la obra. Tenga en cuenta que la descripción versa sobre la obra en sí misma y no sobre el contenido conceptual, intencionalidad o finalidad de la misma.", true);
            entryDescripcion.upperCase = true;
            entryDescripcion.setMaxSize(500);

            #endregion 
            
            paginaFormulario = new ScrollView() {
                Orientation = ScrollOrientation.Vertical,
                Content = new StackLayout {
                    Spacing = 20,
                    Padding = 25,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { 
                        new Label {
                            Text = "Por favor diligencie los campos que se muestran a continuación, los campos con * son obligatorios.",
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            FontSize =  App.lineHeight,TextColor=Color.White
                        },
                        entryTitulo,

                        new EntryHelp(this, pickerAnio, "Año de creación: la fecha en que el autor creó la obra", true),
                        new EntryHelp(this, pickerEstadoObra, "Debe seleccionar el estado de la publicación", true),
                        entryRegContrato,

                        new Label {
                            Text = "Descripción:",
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            FontSize =  App.lineHeight,TextColor=Color.White
                        },
                       
                        entryDescripcion,

                        new StackLayout {
                            Spacing = 50,
                            Padding = 0,
                            Orientation= StackOrientation.Horizontal,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            Children = {
                                botonAdjuntar,
                                botonFinalizar
                            }
                        }
                    }
                }
            };
            setTerminosPage();
        }

        public override void reiniciarCampos ()
        {
            editTitulo.Text = string.Empty;
            editDescr.Text = string.Empty;
            // IndexOf yields -1 when "2015" is not among the year items, which leaves no year
            // selected.
            pickerAnio.SelectedIndex = pickerAnio.Items.IndexOf("2015");
            pickerEstadoObra.SelectedIndex = -1;
        }

        public static Page GetPage () {
            return GetPage(null);
        }

        /// <summary>
        /// Replaces the static instance on every call. A null argument starts a fresh
        /// DocRegArtistico through comenzar; an existing one is attached and started through
        /// comenzarAnterior.
        /// </summary>
        public static Page GetPage ( DocRegArtistico antiguo) {
            instance = new RegistroArtistico();

            if (antiguo == null) {
                antiguo = new DocRegArtistico ();
                instance.solicitud = antiguo;
                instance.comenzar();
            } else {
                instance.solicitud = antiguo;
                instance.comenzarAnterior();
            }

            return instance;
        }

        /// <summary>
        /// Any exception is caught and dropped, so a failure partway leaves the remaining controls
        /// unfilled; each field is copied only when not null.
        /// </summary>
        public override void actualizarFormulario() {
            try {
                DocRegArtistico antiguo =(DocRegArtistico) solicitud;
                if (antiguo != null) {
                    if(antiguo.titulo != null) {
                        editTitulo.Text = antiguo.titulo;
                    }

                    if(antiguo.anio != null) {
                        // A stored year outside the picker's range gives index -1, which clears
                        // the selection.
                        pickerAnio.SelectedIndex = pickerAnio.Items.IndexOf(antiguo.anio);
                    }

                    if(antiguo.estadoPub != null) {
                        // The state is matched by its display name, not by identity with a list
                        // element.
                        pickerEstadoObra.SelectedIndex = pickerEstadoObra.Items.IndexOf(antiguo.estadoPub.ELE_NOM);
                    }

                    if(antiguo.descripcion != null) {
                        editDescr.Text = antiguo.descripcion;
                    }
                }
            } catch (Exception) {

            }
        }

        /// <summary>
        /// Requires a year to be selected: with SelectedIndex -1 the item lookup throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override void actualizarDocumento()
        {
            DocRegArtistico reg = (DocRegArtistico)solicitud;

            
            reg.titulo = editTitulo.Text;
            reg.anio = pickerAnio.Items [pickerAnio.SelectedIndex];
            ELEMENTO estado = null;
            if (pickerEstadoObra.SelectedIndex >= 0) {
                // Find returns the first element whose name equals the selected item, or null if
                // none matches.
                estado = listCLASEOBRA.Find (elemento => {
                    return elemento.ELE_NOM == pickerEstadoObra.Items [pickerEstadoObra.SelectedIndex];
                });


            }
            reg.estadoPub = estado;
            reg.registroContrato = editRegContrato.Text;
            // Forces the description to upper case before it is read, so the stored text is
            // uppercase even if the field was filled without typing.
            entryDescripcion.UpperCase();

            reg.descripcion = editDescr.Text;

            reg.autor = Sesion.GetInstance().persona;
        }

        /// <summary>
        /// The result equals base.EsValido(); the error counter only turns that single check into a
        /// bool.
        /// </summary>
        public override bool EsValido() {
            int errores = 0;

            if(!base.EsValido()) {
                errores++;
            }
            
            return errores == 0;
        }
    }
} 
