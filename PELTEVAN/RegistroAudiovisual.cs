/*
 * Builds a Xamarin.Forms page for registering an audiovisual work, with fields for title, year,
 * genre, origin country, duration, optional scriptwriter, musician and illustrator details, a list
 * of actors and a synopsis. The constructor loads genres, document types, countries and places
 * from PeltevanDatabase into static lists, which the static picker helpers and asignarPersona then
 * read. GetPage builds a fresh instance, stores it in the static instance field, and attaches
 * either a new DocRegAudiovisual or an earlier one. actualizarFormulario copies a document into
 * the controls, and actualizarDocumento copies the controls back into it. Switch handlers call
 * TogglePersona, which shows or hides each person block and resets its fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using System.Collections.ObjectModel;


namespace PELTEVAN
{
    /// <summary>
    /// The catalog lists are static, so every instance shares them and each new instance reloads
    /// them. The static helpers DarPickerPais, DarPickerNacionalidad and LlenarCiudad iterate those
    /// lists, so a constructor must have run before they are called.
    /// </summary>
    public class RegistroAudiovisual : SolRegistro
    {

        /// <summary>
        /// These labels serve as Stepper captions and also as separators in the duration text.
        /// actualizarDocumento writes that text and actualizarFormulario splits it, so changing a
        /// label stops stored durations such as "1 HORAS 30 MINUTOS 15 SEGUNDOS" from being read
        /// back.
        /// </summary>
        public static string HORASLBL = "HORAS";
        public static string MINUTOSLBL = "MINUTOS";
        public static string SEGUNDOSLBL = "SEGUNDOS";
        public static string LBL_GUIONISTA_YO = "El guionista soy yo";
        public static string LBL_GUIONISTA_OTRO = "El guionista soy yo";
        public static string LBL_MUSICA_NO = "Músico";
        public static string LBL_MUSICA_OTRO = "Músico";
        public static string LBL_DIBUJOS_NO = "Dibujante";
        public static string LBL_DIBUJOS_OTRO = "Dibujante";

        /// <summary>
        /// GetInstance replaces this field every time it runs, so it always refers to the page
        /// built most recently. It stays null until the first call.
        /// </summary>
        public static RegistroAudiovisual instance;

        private Editor editDescr;

        private Entry editTitulo;

        private Picker pickerAnio;
        private Picker pickerGenero;
        private Picker pickerTipoDocumento;
        private Picker pickerTipoDocumento2;
        private Picker pickerTipoDocumento3;

        private Picker pickerNacionalidad;
        private Picker pickerNacionalidad2;
        private Picker pickerNacionalidad3;

        private Picker pickerPais1;
        private Picker pickerPais2;
        private Picker pickerPais3;

        private Picker pickerLugar1;
        private Picker pickerLugar2;
        private Picker pickerLugar3;

        private EntryHelp entryLugar1;
        private EntryHelp entryLugar2;
        private EntryHelp entryLugar3;

        private EntryHelp entryPais1;
        private EntryHelp entryPais2;
        private EntryHelp entryPais3;

        private Picker pickerPaisOrigen;

        private Stepper editDuracionHora;
        private Stepper editDuracionMinuto;
        private Stepper editDuracionSegundo;

        private Button botonAddActor;
        private ListView listaActores;
        private ObservableCollection<Persona> ModeloActores;

        private Switch switcherGuionista;
        private EntryHelp editGuionistaNombre;
        private EntryHelp editGuionistaApellido1;
        private EntryHelp editGuionistaApellido2;
        private EntryHelp editGuionistaTipoDoc;
        private EntryHelp editGuionistaNumDoc;
        private EntryHelp editGuionistaNacionalidad;

        private EntryHelp correoGuionista;
        private EntryHelp direccionGuionista;
        private EntryHelp telefonoGuionista;

        private Switch switcherMusico;
        private EntryHelp editMusicoNombre;
        private EntryHelp editMusicoApellido1;
        private EntryHelp editMusicoApellido2;
        private EntryHelp editMusicoTipoDoc;
        private EntryHelp editMusicoNumDoc;
        private EntryHelp editMusicoNacionalidad;

        private EntryHelp correoMusico;
        private EntryHelp direccionMusico;
        private EntryHelp telefonoMusico;

        private Switch switcherDibujante;
        private EntryHelp editDibujanteNombre;
        private EntryHelp editDibujanteApellido1;
        private EntryHelp editDibujanteApellido2;
        private EntryHelp editDibujanteTipoDoc;
        private EntryHelp editDibujanteNumDoc;
        private EntryHelp editDibujanteNacionalidad;


        private EntryHelp correoDibujante;
        private EntryHelp direccionDibujante;
        private EntryHelp telefonoDibujante;

        private EntryHelp entryDescripcion;

        /// <summary>
        /// The year is kept so that reiniciarCampos can select the current year again by its text.
        /// </summary>
        private int anioActual;

        /// <summary>
        /// Each actor row is given this fixed height, and listaActores.HeightRequest is set to
        /// count times this value. With 3 actors, for example, that is 3 * 150 = 450.
        /// </summary>
        public int alturaCeldaActor = 150;

        private static List<TIPOSDOCUMENTO> listTIPOSDOCUMENTO;
        private static List<ELEMENTO> listELEMENTO;
        private static List<PAISES> listPAISES;
        private static List<LUGAR> listLUGAR;

        /// <summary>
        /// The two strings are passed to the SolRegistro base. The layout built here uses base
        /// members such as paginaFormulario, entryRegContrato, botonAdjuntar and botonFinalizar.
        /// </summary>
        public RegistroAudiovisual() : base("Registro Audiovisual", "TERMINOS_AUDIOVISUAL")
        {
            this.pickerAnio = new Picker { Title = "* Año de creación", VerticalOptions = LayoutOptions.CenterAndExpand };
            this.anioActual = DateTime.Now.Year;

            // The years run from 80 years before the current year up to the current year, which
            // gives 81 text entries with the oldest first. They are stored as strings so that a
            // saved anio can be found again with Items.IndexOf.
            for (int i = this.anioActual - 80; i <= this.anioActual; i++)
            {
                this.pickerAnio.Items.Add(""+i);
            }
            // The catalogs must load before any picker is built, because DarPickerPais and
            // DarPickerNacionalidad fill their items from listPAISES straight away.
            PeltevanDatabase database = PeltevanDatabase.getInstance();
            RegistroAudiovisual.listELEMENTO = database.GetElementosPorPropiedad<ELEMENTO>("GENERO");
            RegistroAudiovisual.listTIPOSDOCUMENTO = database.GetTabla<TIPOSDOCUMENTO>("TIPOSDOCUMENTO", "TDO_NOM");
            RegistroAudiovisual.listPAISES = database.GetTabla<PAISES>("PAISES", "PAI_NAC");
            RegistroAudiovisual.listLUGAR = database.GetTabla<LUGAR>("LUGAR", "LUG_CIU");

            this.pickerGenero = new Picker { Title = "* Género", VerticalOptions = LayoutOptions.CenterAndExpand };
            this.pickerTipoDocumento = new Picker { Title = "* Tipo documento guionista", VerticalOptions = LayoutOptions.CenterAndExpand };
            this.pickerTipoDocumento2 = new Picker { Title = "* Tipo documento músico", VerticalOptions = LayoutOptions.CenterAndExpand };
            this.pickerTipoDocumento3 = new Picker { Title = "* Tipo documento dibujante", VerticalOptions = LayoutOptions.CenterAndExpand };

            this.pickerLugar1 = new Picker { Title = "* Ciudad guionista", VerticalOptions = LayoutOptions.CenterAndExpand };
            this.pickerLugar2 = new Picker { Title = "* Ciudad músico", VerticalOptions = LayoutOptions.CenterAndExpand };
            this.pickerLugar3 = new Picker { Title = "* Ciudad dibujante", VerticalOptions = LayoutOptions.CenterAndExpand };

            // The city wrappers are created before the country pickers because DarPickerPais
            // captures each one and switches its visibility whenever a country is chosen.
            this.entryLugar1 = new EntryHelp(this, this.pickerLugar1, true);
            this.entryLugar2 = new EntryHelp(this, this.pickerLugar2, true);
            this.entryLugar3 = new EntryHelp(this, this.pickerLugar3, true);

            this.pickerPais1 = DarPickerPais("* País guionista", this.entryLugar1, this.pickerLugar1);
            this.pickerPais2 = DarPickerPais("* País músico", this.entryLugar2, this.pickerLugar2);
            this.pickerPais3 = DarPickerPais("* País dibujante", this.entryLugar3, this.pickerLugar3);

            // Each country wrapper wraps the picker that DarPickerPais has just returned, so its
            // selection handler is already attached.
            this.entryPais1 = new EntryHelp(this, this.pickerPais1, true);
            this.entryPais2 = new EntryHelp(this, this.pickerPais2, true);
            this.entryPais3 = new EntryHelp(this, this.pickerPais3, true);

            this.pickerPaisOrigen = new Picker { Title = "País origen", VerticalOptions = LayoutOptions.CenterAndExpand };

            // Each nationality picker is tied to the document type picker of the same person, so
            // choosing a nationality refills that person's list of document types.
            this.pickerNacionalidad = DarPickerNacionalidad("* Nacionalidad guionista", this.pickerTipoDocumento);
            this.pickerNacionalidad2 = DarPickerNacionalidad("* Nacionalidad músico", this.pickerTipoDocumento2);
            this.pickerNacionalidad3 = DarPickerNacionalidad("* Nacionalidad dibujante", this.pickerTipoDocumento3);


            foreach (ELEMENTO elemento in RegistroAudiovisual.listELEMENTO)
            {
                this.pickerGenero.Items.Add(elemento.ELE_NOM);
            }

            foreach (PAISES pais in RegistroAudiovisual.listPAISES)
            {
                this.pickerPaisOrigen.Items.Add(pais.PAI_NOM);
            }

            // The origin country is preselected from the logged-in persona's nationality. That
            // nationality holds a country ID as text, so PAI_ID is turned into a string before the
            // comparison. If there is no session persona, no nationality, or no matching country,
            // nothing is selected.
            if (Sesion.GetInstance().persona != null)
            {
                if (Sesion.GetInstance().persona.nacionalidad != null)
                {
                    PAISES p = RegistroAudiovisual.listPAISES.Find(pais => ("" + pais.PAI_ID) == Sesion.GetInstance().persona.nacionalidad);
                    if (p != null)
                    {
                        RegistroPage2.seleccionarValor(this.pickerPaisOrigen, p.PAI_NOM);
                    }
                }
            }

            // Hours can range from 0 to 24, while minutes and seconds range from 0 to 59, all in
            // steps of 1. The validation in EsValido works with these same Values.
            this.editDuracionHora = new Stepper { Minimum = 0, Maximum = 24, Increment = 1, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.CenterAndExpand };
            this.editDuracionMinuto = new Stepper { Minimum = 0, Maximum = 59, Increment = 1, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.CenterAndExpand };
            this.editDuracionSegundo = new Stepper { Minimum = 0, Maximum = 59, Increment = 1, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.CenterAndExpand };

            // The synopsis editor is made ten text lines tall. Its length is limited later through
            // entryDescripcion.
            this.editDescr = new Editor { Text = "" }; this.editDescr.HeightRequest = App.lineHeight * 10;
            this.editTitulo = new Entry { Placeholder = "* Título de la obra" };
            // The title wrapper stays local because the code reads the text from editTitulo
            // directly. It upper-cases input and allows at most 100 characters.
            EntryHelp entryTitulo = new EntryHelp(this, this.editTitulo, true); entryTitulo.upperCase = true; entryTitulo.setMaxSize(100);

            this.botonAddActor = new Button { Text = "Agregar actor", TextColor = Color.White, BackgroundColor = Color.FromHex("46AE4F"), HorizontalOptions = LayoutOptions.FillAndExpand };
            this.ModeloActores = new ObservableCollection<Persona>();
            this.listaActores = new ListView { RowHeight = alturaCeldaActor };
            this.listaActores.ItemsSource = ModeloActores;
            this.listaActores.ItemTemplate = new DataTemplate(typeof(ActorItemCell));

            // Each click appends an actor with empty names. EsValido rejects the form until every
            // actor has a first name and a first surname.
            botonAddActor.Clicked +=
                (object sender, EventArgs e) =>
                {
                    this.agregarActor("", "", "");
                };

            // In these wrappers the boolean argument is true exactly where the placeholder begins
            // with "*", and false for the optional second surname, address and phone.
            this.editGuionistaNombre = new EntryHelp(this, new Entry { Placeholder = "* Nombres guionista" }, true); this.editGuionistaNombre.upperCase = true;
            this.editGuionistaApellido1 = new EntryHelp(this, new Entry { Placeholder = "* 1er apellido guionista" }, true); this.editGuionistaApellido1.upperCase = true;
            this.editGuionistaApellido2 = new EntryHelp(this, new Entry { Placeholder = "2do apellido guionista" }, false); this.editGuionistaApellido2.upperCase = true;
            this.editGuionistaNacionalidad = new EntryHelp(this, this.pickerNacionalidad, true);
            this.editGuionistaTipoDoc = new EntryHelp(this, this.pickerTipoDocumento, true);
            this.editGuionistaNumDoc = new EntryHelp(this, new Entry { Placeholder = "* Número documento guionista" }, true); this.editGuionistaNumDoc.upperCase = true;

            // The email entries use the constructor overload that takes App.PATRON_CORREO and an
            // error message. Their final argument is false, matching their placeholders, which
            // have no "*".
            this.correoGuionista = new EntryHelp(this, new Entry { Placeholder = "Correo guionista" }, App.PATRON_CORREO, "No es un correo válido", false);
            this.direccionGuionista = new EntryHelp(this, new Entry { Placeholder = "Dirección guionista" }, false); this.direccionGuionista.upperCase = true;
            this.telefonoGuionista = new EntryHelp(this, new Entry { Placeholder = "Teléfono guionista" }, false);

            this.editMusicoNombre = new EntryHelp(this, new Entry { Placeholder = "* Nombres músico" }, true); this.editMusicoNombre.upperCase = true;
            this.editMusicoApellido1 = new EntryHelp(this, new Entry { Placeholder = "* 1er apellido músico" }, true); this.editMusicoApellido1.upperCase = true;
            this.editMusicoApellido2 = new EntryHelp(this, new Entry { Placeholder = "2do apellido músico" }, false); this.editMusicoApellido2.upperCase = true;
            this.editMusicoNacionalidad = new EntryHelp(this, this.pickerNacionalidad2, true);
            this.editMusicoTipoDoc = new EntryHelp(this, this.pickerTipoDocumento2, true);
            this.editMusicoNumDoc = new EntryHelp(this, new Entry { Placeholder = "* Número documento músico" }, true); this.editMusicoNumDoc.upperCase = true;

            this.correoMusico = new EntryHelp(this, new Entry { Placeholder = "Correo músico" }, App.PATRON_CORREO, "No es un correo válido", false);
            this.direccionMusico = new EntryHelp(this, new Entry { Placeholder = "Dirección músico" }, false); this.direccionMusico.upperCase = true;
            this.telefonoMusico = new EntryHelp(this, new Entry { Placeholder = "Teléfono músico" }, false);

            this.editDibujanteNombre = new EntryHelp(this, new Entry { Placeholder = "* Nombres dibujante" }, true); this.editDibujanteNombre.upperCase = true;
            this.editDibujanteApellido1 = new EntryHelp(this, new Entry { Placeholder = "* 1er apellido dibujante" }, true); this.editDibujanteApellido1.upperCase = true;
            this.editDibujanteApellido2 = new EntryHelp(this, new Entry { Placeholder = "2do apellido dibujante" }, false); this.editDibujanteApellido2.upperCase = true;
            this.editDibujanteNacionalidad = new EntryHelp(this, this.pickerNacionalidad3, true);
            this.editDibujanteTipoDoc = new EntryHelp(this, this.pickerTipoDocumento3, true);
            this.editDibujanteNumDoc = new EntryHelp(this, new Entry { Placeholder = "* Número documento dibujante" }, true); this.editDibujanteNumDoc.upperCase = true;

            this.correoDibujante = new EntryHelp(this, new Entry { Placeholder = "Correo dibujante" }, App.PATRON_CORREO, "No es un correo válido", false);
            this.direccionDibujante = new EntryHelp(this, new Entry { Placeholder = "Dirección dibujante" }, false); this.direccionDibujante.upperCase = true;
            this.telefonoDibujante = new EntryHelp(this, new Entry { Placeholder = "Teléfono dibujante" }, false);

            // The switches are given their starting state here, before crearSwitch attaches the
            // Toggled handlers. Because of that, these values do not run TogglePersona.
            this.switcherGuionista = new Switch { HorizontalOptions = LayoutOptions.EndAndExpand, IsToggled = true, HeightRequest=20, WidthRequest = App.MIN_ANCHO_SWITCH };
            this.switcherMusico = new Switch { HorizontalOptions = LayoutOptions.EndAndExpand, IsToggled = false, HeightRequest = 20, WidthRequest = App.MIN_ANCHO_SWITCH };
            this.switcherDibujante = new Switch { HorizontalOptions = LayoutOptions.EndAndExpand, IsToggled = false, HeightRequest = 20, WidthRequest = App.MIN_ANCHO_SWITCH };

            
            // The int argument selects the TogglePersona case: 0 is the scriptwriter, 1 the
            // musician and 2 the illustrator. The bool argument sets which switch state shows the
            // fields.
            Grid layoutGuionista = crearSwitch(RegistroAudiovisual.LBL_GUIONISTA_YO, RegistroAudiovisual.LBL_GUIONISTA_OTRO, 
                switcherGuionista, 0, false);
            Grid layoutMusico = crearSwitch(RegistroAudiovisual.LBL_MUSICA_NO, RegistroAudiovisual.LBL_MUSICA_OTRO, 
                switcherMusico, 1, true);
            Grid layoutDibujante = crearSwitch(RegistroAudiovisual.LBL_DIBUJOS_NO, RegistroAudiovisual.LBL_DIBUJOS_OTRO, 
                switcherDibujante, 2, true);

            


            // The synopsis is limited to 500 characters. actualizarDocumento upper-cases it
            // through this wrapper before reading the text.
            this.entryDescripcion = new EntryHelp(this, this.editDescr, "Sinopsis de la obra: En este campo debe realizar una breve relación del argumento, dialogo, escenario y música de la obra audiovisual.", true);
            this.entryDescripcion.setMaxSize(500);

            // The order of the children is the order on screen. Each person block follows its own
            // switch row, and the actor button and list come before the synopsis.
            this.paginaFormulario = new ScrollView
            {
                Content = new StackLayout
                {
                    Spacing = 20,
                    Padding = 25,
                    VerticalOptions = LayoutOptions.Center,
                    Children = {
                        new Label { Text="Por favor diligencie los campos que se muestran a continuación, los campos con * son obligatorios.",
                            VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions=LayoutOptions.FillAndExpand, FontSize= App.lineHeight, TextColor=Color.White },
                        entryTitulo,
                        new EntryHelp(this, this.pickerAnio, "Año de creación", true),
                        new EntryHelp(this, this.pickerGenero, "En este campo debe indicar el género de la obra, es decir si se trata de una obra de acción, comedia, familiar, cultural, científico.", true),
                        entryRegContrato,
                        new EntryHelp(this, this.pickerPaisOrigen, "En este campo debe indicar el país de origen",  true),
                        new EntryHelp(this, new Label { Text = "Duración:", VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions= LayoutOptions.Start, FontSize = App.lineHeight, TextColor = Color.White }, 
                            "En este campo debe relacionar el tiempo exacto de duración de la obra audiovisual ejemplo 36 minutos y 15 segundos.", false),
                        new EntryHelp(this, editDuracionHora, true, HORASLBL),
                        new EntryHelp(this, editDuracionMinuto, true, MINUTOSLBL),
                        new EntryHelp(this, editDuracionSegundo, true, SEGUNDOSLBL),
                        layoutGuionista,
                        this.editGuionistaNombre,
                        this.editGuionistaApellido1,
                        this.editGuionistaApellido2,
                        this.editGuionistaNacionalidad,
                        this.editGuionistaTipoDoc, this.editGuionistaNumDoc,
                        this.correoGuionista,
                        entryPais1, entryLugar1,
                        this.direccionGuionista, this.telefonoGuionista,

                        layoutMusico,
                        this.editMusicoNombre, this.editMusicoApellido1, this.editMusicoApellido2,
                        this.editMusicoNacionalidad, this.editMusicoTipoDoc, this.editMusicoNumDoc,this.correoMusico, entryPais2, entryLugar2,
                        this.direccionMusico, this.telefonoMusico,

                        layoutDibujante, 
                        this.editDibujanteNombre, this.editDibujanteApellido1, this.editDibujanteApellido2,
                        this.editDibujanteNacionalidad,                        this.editDibujanteTipoDoc, this.editDibujanteNumDoc,
                        this.correoDibujante, entryPais3, entryLugar3,
this.direccionDibujante, this.telefonoDibujante,
                        this.botonAddActor, listaActores,
                        
                        new Label { Text = "Sinopsis:", VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions= LayoutOptions.FillAndExpand, FontSize = App.lineHeight, TextColor = Color.White },
                        entryDescripcion,
                        
                        new StackLayout{ Spacing=50, Padding=0, Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.CenterAndExpand, Children = { this.botonAdjuntar, this.botonFinalizar }}
                    }
                },
                Orientation = ScrollOrientation.Vertical
            };

            // setTerminosPage runs last, after paginaFormulario has been assigned.
            this.setTerminosPage();
        }


        /// <summary>
        /// The city picker is rebuilt with every place whose LUG_PAI equals the country's PAI_ID,
        /// kept in listLUGAR order. pais must be non-null, because its PAI_ID is read for each
        /// place.
        /// </summary>
        public static void LlenarCiudad(Picker picker, PAISES pais)
        {
            picker.Items.Clear();
            foreach (LUGAR lugar in RegistroAudiovisual.listLUGAR)
            {
                if (lugar.LUG_PAI == pais.PAI_ID)
                {
                    picker.Items.Add(lugar.LUG_CIU);
                }
            }
            // When the country has cities, the first one is selected. When it has none, the picker
            // stays empty and no city is forced.
            if (picker.Items.Count > 0)
            {
                picker.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The document type list reloads itself if it is still null, so this method does not
        /// depend on a constructor having run. The picker is cleared every time, and then only the
        /// names matching the flag are added back.
        /// </summary>
        public static void LlenarPickerTipoDoc(Picker picker, bool colombiano)
        {
            picker.Items.Clear();
            if (RegistroAudiovisual.listTIPOSDOCUMENTO == null)
            {
                PeltevanDatabase database = PeltevanDatabase.getInstance();
                RegistroAudiovisual.listTIPOSDOCUMENTO = database.GetTabla<TIPOSDOCUMENTO>("TIPOSDOCUMENTO", "TDO_NOM");
            }
            // Names are lowercased before the substring test. The true branch keeps names
            // containing "dula", and the false branch keeps names containing "pasap". A name that
            // contains neither never appears.
            if (colombiano)
            {
                foreach (TIPOSDOCUMENTO td in RegistroAudiovisual.listTIPOSDOCUMENTO)
                {
                    if (td.TDO_NOM.ToLower().Contains("dula"))
                    {
                        picker.Items.Add(td.TDO_NOM);
                    }
                }
            }
            else
            {
                foreach (TIPOSDOCUMENTO td in RegistroAudiovisual.listTIPOSDOCUMENTO)
                {
                    if (td.TDO_NOM.ToLower().Contains("pasap"))
                    {
                        picker.Items.Add(td.TDO_NOM);
                    }
                }
            }
        }

        /// <summary>
        /// The items are the PAI_NAC values in listPAISES order. asignarPersona later maps the
        /// chosen text back to a country by that same field.
        /// </summary>
        public static Picker DarPickerNacionalidad(string label, Picker pickerTipoDoc)
        {
            Picker pickerNacionalidad = new Picker { Title = label, VerticalOptions = LayoutOptions.CenterAndExpand };
            foreach (PAISES pais in RegistroAudiovisual.listPAISES)
            {
                pickerNacionalidad.Items.Add(pais.PAI_NAC);
            }
            pickerNacionalidad.SelectedIndexChanged += (sender, e) =>
            {
                // SelectedIndex is -1 when nothing is selected, so the guard avoids indexing Items
                // with -1.
                if (pickerNacionalidad.SelectedIndex >= 0)
                {
                    string nac = pickerNacionalidad.Items[pickerNacionalidad.SelectedIndex];
                    // The item is lowercased before the comparison, so this branch is taken only
                    // when the lowercased nationality equals RegistroPage2.NACIONALIDAD_COLOMBIA.
                    // Every other nationality takes the false branch.
                    if (nac.ToLower() == RegistroPage2.NACIONALIDAD_COLOMBIA)
                    {
                        LlenarPickerTipoDoc(pickerTipoDoc, true);
                    }
                    else
                    {
                        LlenarPickerTipoDoc(pickerTipoDoc, false);
                    }
                }
            };
            return pickerNacionalidad;
        }

        /// <summary>
        /// The items are the country names, PAI_NOM. Choosing one refills the linked city picker
        /// and sets whether the linked city wrapper is shown.
        /// </summary>
        public static Picker DarPickerPais(string label, EntryHelp entryCiudad, Picker pickerCiudad)
        {
            Picker pickerPais = new Picker { Title = label, VerticalOptions = LayoutOptions.CenterAndExpand };
            foreach (PAISES pais in RegistroAudiovisual.listPAISES)
            {
                pickerPais.Items.Add(pais.PAI_NOM);
            }
            pickerPais.SelectedIndexChanged += (sender, e) =>
            {
                if (pickerPais.SelectedIndex >= 0)
                {
                    string nac = pickerPais.Items[pickerPais.SelectedIndex];
                    // The country is found by its exact name, and Find returns the first match in
                    // listPAISES.
                    PAISES pais1 = RegistroAudiovisual.listPAISES.Find(pais => pais.PAI_NOM == pickerPais.Items[pickerPais.SelectedIndex]);
                    LlenarCiudad(pickerCiudad, pais1);
                    // The city wrapper is shown only when the lowercased country name equals
                    // RegistroPage2.PAIS_COLOMBIA. For any other country the city list is still
                    // refilled, but its wrapper is hidden.
                    if (nac.ToLower() == RegistroPage2.PAIS_COLOMBIA)
                    {
                        entryCiudad.IsVisible = true;
                    }
                    else
                    {
                        entryCiudad.IsVisible = false;
                    }
                }
            };
            return pickerPais;
        }

        /// <summary>
        /// Builds a label plus switch row and hooks the switch to TogglePersona. When the switch
        /// turns on, the block's visibility is set to direccion; when it turns off, it is set to
        /// !direccion. The scriptwriter row passes false, so its fields are hidden while "El
        /// guionista soy yo" is on. The musician and illustrator rows pass true, so their fields
        /// show while their switch is on.
        /// </summary>
        private Grid crearSwitch(string labelOn, string labelOff, Switch switcher, int tipo, bool direccion)
        {
            var label = new Label { Text = labelOn, HorizontalOptions = LayoutOptions.Start, FontSize = App.SIZE_TXT_MEDIANO, TextColor = Color.White };
            // The handler reads switcher.IsToggled, so it runs after every change, including
            // changes made in code such as the one in reiniciarCampos.
            switcher.Toggled += (sender, e) =>
            {
                if (switcher.IsToggled)
                {
                    this.TogglePersona(tipo, direccion);
                    // When the switch is on, the label shows labelOff, and when it is off it shows
                    // labelOn again.
                    label.Text = labelOff;
                }
                else
                {
                    this.TogglePersona(tipo, !direccion);
                    label.Text = labelOn;
                }

            };

            // The grid has one row and two columns. The label takes the remaining width, and the
            // switch column is sized to fit the switch.
            return new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing=5,
                Padding=0,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions = { new ColumnDefinition { Width =  new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = GridLength.Auto } },
                Children =
                    {
                        { label, 0, 0 },
                        { switcher, 1, 0 }
                    }

            };
        }

        private void agregarActor(string nombre_, string apellido1_, string apellido2_)
        {
            // Adding to the ObservableCollection updates the bound ListView. The height is then
            // recalculated so that every row fits, for example 2 actors give 300.
            this.ModeloActores.Add(new Persona { nombres = nombre_, apellido1 = apellido1_, apellido2 = apellido2_ });
            this.listaActores.HeightRequest = this.ModeloActores.Count * this.alturaCeldaActor;
        }

        /// <summary>
        /// The actor is found through the cell's BindingContext. The Count check only guards the
        /// empty list, so a context that is not in the collection gives IndexOf -1 and RemoveAt
        /// throws.
        /// </summary>
        public void removeActor(ViewCell cell)
        {
            if (this.ModeloActores.Count > 0)
            {
                this.ModeloActores.RemoveAt(this.ModeloActores.IndexOf((Persona)cell.BindingContext));
                this.listaActores.HeightRequest = this.ModeloActores.Count * this.alturaCeldaActor;
            }
        }

        /// <summary>
        /// Any tipo other than 0, 1 or 2 matches no case and changes nothing. Each case sets
        /// visibility and calls Reiniciar on the name, document, nationality and email fields. The
        /// country, city, address and phone wrappers only have their visibility set.
        /// </summary>
        public void TogglePersona(int tipo, bool valor)
        {
            switch (tipo)
            {
                case 0: // Guionista
                    this.editGuionistaNombre.IsVisible = valor;
                    this.editGuionistaNombre.Reiniciar();
                    this.editGuionistaApellido1.IsVisible = valor;
                    this.editGuionistaApellido1.Reiniciar();
                    this.editGuionistaApellido2.IsVisible = valor;
                    this.editGuionistaApellido2.Reiniciar();
                    editGuionistaTipoDoc.IsVisible = valor;
                    this.editGuionistaTipoDoc.Reiniciar();
                    editGuionistaNumDoc.IsVisible = valor;
                    this.editGuionistaNumDoc.Reiniciar();
                    editGuionistaNacionalidad.IsVisible = valor;
                    this.editGuionistaNacionalidad.Reiniciar();
                    entryPais1.IsVisible = valor;
                    correoGuionista.IsVisible = valor;
                    this.correoGuionista.Reiniciar();
                    // Selecting the country can fire the DarPickerPais handler, which refills the
                    // cities and makes entryLugar1 visible or hidden depending on the country. The
                    // next line then sets the visibility to valor, so a hidden block stays hidden.
                    RegistroPage2.seleccionarValor(this.pickerPais1, RegistroPage2.PAIS_COLOMBIA);
                    entryLugar1.IsVisible = valor;
                    // Seleccione pickerNacionalidad al final, porque se altera el valor de pickerTipoDoc
                    RegistroPage2.seleccionarValor(this.pickerNacionalidad, RegistroPage2.NACIONALIDAD_COLOMBIA);
                    this.direccionGuionista.IsVisible = valor;
                    this.telefonoGuionista.IsVisible = valor;
                    break;
                case 1: //Músico
                    this.editMusicoNombre.IsVisible = valor;
                    this.editMusicoNombre.Reiniciar();
                    this.editMusicoApellido1.IsVisible = valor;
                    this.editMusicoApellido1.Reiniciar();
                    this.editMusicoApellido2.IsVisible = valor;
                    this.editMusicoApellido2.Reiniciar();
                    editMusicoTipoDoc.IsVisible = valor;
                    this.editMusicoTipoDoc.Reiniciar();
                    editMusicoNumDoc.IsVisible = valor;
                    this.editMusicoNumDoc.Reiniciar();
                    editMusicoNacionalidad.IsVisible = valor;
                    this.editMusicoNacionalidad.Reiniciar();
                    entryPais2.IsVisible = valor;
                    this.correoMusico.IsVisible = valor;
                    correoMusico.Reiniciar();
                    // This follows the same order as the scriptwriter case. Any change the country
                    // handler makes to entryLugar2 is overwritten on the next line.
                    RegistroPage2.seleccionarValor(this.pickerPais2, RegistroPage2.PAIS_COLOMBIA);
                    entryLugar2.IsVisible = valor;
                    // Seleccione pickerNacionalidad al final, porque se altera el valor de pickerTipoDoc
                    RegistroPage2.seleccionarValor(this.pickerNacionalidad2, RegistroPage2.NACIONALIDAD_COLOMBIA);
                    this.direccionMusico.IsVisible = valor;
                    this.telefonoMusico.IsVisible = valor;
                    break;
                case 2: //Dibujante
                    this.editDibujanteNombre.IsVisible = valor;
                    this.editDibujanteNombre.Reiniciar();
                    this.editDibujanteApellido1.IsVisible = valor;
                    this.editDibujanteApellido1.Reiniciar();
                    this.editDibujanteApellido2.IsVisible = valor;
                    this.editDibujanteApellido2.Reiniciar();
                    editDibujanteTipoDoc.IsVisible = valor;
                    this.editDibujanteTipoDoc.Reiniciar();
                    editDibujanteNumDoc.IsVisible = valor;
                    this.editDibujanteNumDoc.Reiniciar();
                    editDibujanteNacionalidad.IsVisible = valor;
                    this.editDibujanteNacionalidad.Reiniciar();
                    entryPais3.IsVisible = valor;
                    this.correoDibujante.IsVisible = valor;
                    correoDibujante.Reiniciar();
                    // This follows the same order again. The country handler may change
                    // entryLugar3, and the next line overwrites it with valor.
                    RegistroPage2.seleccionarValor(this.pickerPais3, RegistroPage2.PAIS_COLOMBIA);
                    entryLugar3.IsVisible = valor;
                    // Seleccione pickerNacionalidad al final, porque se altera el valor de pickerTipoDoc
                    RegistroPage2.seleccionarValor(this.pickerNacionalidad3, RegistroPage2.NACIONALIDAD_COLOMBIA);
                    this.direccionDibujante.IsVisible = valor;
                    this.telefonoDibujante.IsVisible = valor;
                    break;
            }
        }

        /// <summary>
        /// Order matters here. Setting the switch to true may fire Toggled; the three
        /// TogglePersona calls then explicitly hide all person blocks, whatever the switch
        /// handlers did.
        /// </summary>
        public override void reiniciarCampos()
        {
            this.editTitulo.Text = "";
            this.editDescr.Text = "";
            // The current year is selected again by its text. If that text were missing, IndexOf
            // would return -1 and leave no year selected.
            this.pickerAnio.SelectedIndex = this.pickerAnio.Items.IndexOf("" + this.anioActual);
            this.pickerGenero.SelectedIndex = -1;
            // The Stepper Minimum is 0 for all three, so the duration goes back to 0 hours, 0
            // minutes and 0 seconds.
            this.editDuracionHora.Value = this.editDuracionHora.Minimum;
            this.editDuracionMinuto.Value = this.editDuracionMinuto.Minimum;
            this.editDuracionSegundo.Value = this.editDuracionSegundo.Minimum;
            this.switcherGuionista.IsToggled = true;
            TogglePersona(0, false);
            TogglePersona(1, false);
            TogglePersona(2, false);
            // Clearing the actors and setting the height to 0 * alturaCeldaActor collapses the
            // list.
            this.ModeloActores.Clear();
            this.listaActores.HeightRequest = this.ModeloActores.Count * this.alturaCeldaActor;
        }

        /// <summary>
        /// This returns the page built by the last GetInstance call, without creating a new one.
        /// </summary>
        public static RegistroAudiovisual GetCurrentInstance()
        {
            return instance;
        }

        /// <summary>
        /// Every call builds a new page, which reloads the catalogs, and replaces the static
        /// instance.
        /// </summary>
        public static Page GetInstance()
        {
            instance = new RegistroAudiovisual();
            return instance;
        }

        public static Page GetPage()
        {
            return RegistroAudiovisual.GetPage(null);
        }

        /// <summary>
        /// A null argument creates a fresh DocRegAudiovisual and starts with comenzar. An existing
        /// document is attached and started with comenzarAnterior. Either way, solicitud is set
        /// before the start method runs.
        /// </summary>
        public static Page GetPage(DocRegAudiovisual antiguo)
        {
            RegistroAudiovisual.GetInstance();
            if (antiguo == null)
            {
                antiguo = new DocRegAudiovisual();
                RegistroAudiovisual.instance.solicitud = antiguo;
                RegistroAudiovisual.instance.comenzar();
            }
            else
            {
                RegistroAudiovisual.instance.solicitud = antiguo;
                RegistroAudiovisual.instance.comenzarAnterior();
            }
            return RegistroAudiovisual.instance;
        }

        public override void actualizarFormulario()
        {
            // The outer catch swallows any exception. Fields after a failing step keep whatever
            // values they already had.
            try
            {
                DocRegAudiovisual old = (DocRegAudiovisual)solicitud;
                if (old != null)
                {
                    if (old.titulo != null)
                    {
                        this.editTitulo.Text = old.titulo;
                    }
                    if (old.anio != null)
                    {
                        // Selections are restored by looking up the display text. A value that is
                        // not in the list gives -1, which leaves the picker with no selection.
                        this.pickerAnio.SelectedIndex = this.pickerAnio.Items.IndexOf(old.anio);
                    }
                    if(old.descripcion != null)
                    {
                        this.editDescr.Text = old.descripcion;
                    }
                    if (old.genero != null)
                    {
                        pickerGenero.SelectedIndex = this.pickerGenero.Items.IndexOf(old.genero.ELE_NOM);
                    }
                    if (old.paisOrigen != null)
                    {
                        pickerPaisOrigen.SelectedIndex = this.pickerPaisOrigen.Items.IndexOf(old.paisOrigen.PAI_NOM);
                    }

                    // The actors are rebuilt through agregarActor, so the list height is updated.
                    // New Persona objects receive only the three name fields.
                    if (old.actores != null)
                    {
                        ModeloActores.Clear();
                        for (int i = 0; i < old.actores.Count; i++)
                        {
                            Persona persona = old.actores[i];
                            agregarActor(persona.nombres, persona.apellido1, persona.apellido2);
                        }
                    }

                    // For example, "1 HORAS 30 MINUTOS 15 SEGUNDOS" becomes "1 ; 30 ; 15
                    // SEGUNDOS", then "1 ; 30 ; 15 " after SEGUNDOS is removed, then "1;30;15"
                    // once spaces are gone. Splitting that gives three parts.
                    if (old.duracion != null)
                    {
                        string tmp = old.duracion;
                        tmp = tmp.Replace(HORASLBL, ";");
                        tmp = tmp.Replace(MINUTOSLBL, ";");
                        tmp = tmp.Replace(SEGUNDOSLBL, "");
                        tmp = tmp.Replace(" ", "");
                        string[] tmps = tmp.Split(';');
                        if (tmps.Length >= 3)
                        {
                            string horaS = tmps[0];
                            string minutoS = tmps[1];
                            string segundoS = tmps[2];
                            // If one part fails to parse, the parts before it are already assigned
                            // and the rest keep their current values.
                            try
                            {
                                this.editDuracionHora.Value = Double.Parse(horaS);
                                this.editDuracionMinuto.Value = Double.Parse(minutoS);
                                this.editDuracionSegundo.Value = Double.Parse(segundoS);
                            }
                            catch (Exception)
                            {
                                // El formato era inválido
                            }
                        }
                        
                    }

                    if (old.guionista != null && old.autor != null)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public override void actualizarDocumento()
        {
            // The page state is copied into the DocRegAudiovisual held in solicitud. Every field
            // is overwritten, and values with no selection become null.
            DocRegAudiovisual old = (DocRegAudiovisual)this.solicitud;
            old.titulo = this.editTitulo.Text;
            if (this.pickerAnio.SelectedIndex >= 0)
            {
                old.anio = this.pickerAnio.Items[this.pickerAnio.SelectedIndex];
            }
            else
            {
                old.anio = null;
            }
            ELEMENTO generoSelec = null;
            if (pickerGenero.SelectedIndex >= 0)
            {
                // The genre is mapped back to its ELEMENTO by its exact name. The first match in
                // listELEMENTO is taken.
                generoSelec = listELEMENTO.Find(elemento => elemento.ELE_NOM == pickerGenero.Items[this.pickerGenero.SelectedIndex]);
            }
            old.genero = generoSelec;
            old.registroContrato = this.editRegContrato.Text;           
            
            PAISES paisOrigenSelec = null;
            if (pickerPaisOrigen.SelectedIndex >= 0)
            {
                paisOrigenSelec = listPAISES.Find(pais => pais.PAI_NOM == pickerPaisOrigen.Items[this.pickerPaisOrigen.SelectedIndex]);
            }
            old.paisOrigen = paisOrigenSelec;


            // UpperCase runs before the text is read, so the stored synopsis is the upper-cased
            // text.
            this.entryDescripcion.UpperCase();
            old.descripcion = this.editDescr.Text;

            Persona shared = Sesion.GetInstance().persona;

            //Guionista
            if (!(switcherGuionista.IsToggled))
            {
                old.guionista = new Persona();
                this.asignarPersona(old.guionista, this.editGuionistaNombre, this.editGuionistaApellido1, this.editGuionistaApellido2, this.editGuionistaNacionalidad, this.editGuionistaTipoDoc, this.editGuionistaNumDoc, this.entryPais1, this.entryLugar1, this.direccionGuionista, this.correoGuionista, this.telefonoGuionista);
            }
            else
            {
                old.guionista = shared;
            }
            
            //Musico
            if (switcherMusico.IsToggled)
            {
                old.musico = new Persona();
                this.asignarPersona(old.musico, this.editMusicoNombre, this.editMusicoApellido1, this.editMusicoApellido2, this.editMusicoNacionalidad, this.editMusicoTipoDoc, this.editMusicoNumDoc, this.entryPais2, this.entryLugar2, this.direccionMusico, this.correoMusico, this.telefonoMusico);
            }
            else
            {
                old.musico = null;
            }

            if (switcherDibujante.IsToggled)
            {
                old.dibujante = new Persona();
                this.asignarPersona(old.dibujante, this.editDibujanteNombre, this.editDibujanteApellido1, this.editDibujanteApellido2, this.editDibujanteNacionalidad, this.editDibujanteTipoDoc, this.editDibujanteNumDoc, this.entryPais3, this.entryLugar3, this.direccionDibujante, this.correoDibujante, this.telefonoDibujante);
            }
            else
            {
                old.dibujante = null;
            }

            //Los demás
            old.director = shared;
            old.productor = shared;
            old.autor = shared;

            // The Stepper Values are doubles joined with the labels. Whole values print without
            // decimals, for example "0 HORAS 36 MINUTOS 15 SEGUNDOS", and actualizarFormulario
            // parses this same shape.
            old.duracion = this.editDuracionHora.Value + " " + HORASLBL + " " + this.editDuracionMinuto.Value + " " + MINUTOSLBL + " " + this.editDuracionSegundo.Value + " " + SEGUNDOSLBL;

            // A new list is built, but it holds the same Persona objects as ModeloActores.
            old.actores = new List<Persona>();
            foreach (Persona persona in this.ModeloActores)
            {
                old.actores.Add(persona);
            }
        }

        /// <summary>
        /// Maps the displayed names back to catalog IDs by exact text match. If a nationality,
        /// document type or country has no match, Find returns null and the following ID read
        /// throws; a country without cities leaves no city. This relies on the pickers holding
        /// values taken from the same static lists.
        /// </summary>
        private void asignarPersona(Persona persona, EntryHelp nombre, EntryHelp ape1, EntryHelp ape2, EntryHelp nac, EntryHelp tipoDoc, EntryHelp numeDoc, EntryHelp paisEntr, EntryHelp lugarEntr, EntryHelp dirEntr, EntryHelp correoEntr, EntryHelp telefonoEntr)
        {
            // GetText returns an object, which is cast to string for each field.
            persona.nombres = (string)nombre.GetText();
            persona.apellido1 = (string)ape1.GetText();
            persona.apellido2 = (string)ape2.GetText();
            string nacS = (string)nac.GetText();
            PAISES p = listPAISES.Find(pais => pais.PAI_NAC == nacS);
            // IDs are stored as text by concatenating them with an empty string, so
            // persona.nacionalidad holds PAI_ID as text.
            persona.nacionalidad = ""+p.PAI_ID;
            string regTdoNom = (string)tipoDoc.GetText();
            TIPOSDOCUMENTO td = listTIPOSDOCUMENTO.Find(tipodoc => tipodoc.TDO_NOM == regTdoNom);
            persona.tipoDocumento = ""+td.TDO_ID;
            persona.numeroDocumento = (string)numeDoc.GetText();

            string paiNom = (string)paisEntr.GetText();
            PAISES pais1 = listPAISES.Find(pais => pais.PAI_NOM == paiNom);
            string lugaNom = (string)lugarEntr.GetText();
            // The city is matched by LUG_CIU across the whole of listLUGAR, taking the first
            // match.
            LUGAR lugar1 = listLUGAR.Find(lugar => lugar.LUG_CIU == lugaNom);
            persona.pais = ""+pais1.PAI_ID;
            persona.lugar = lugar1 == null ? null : ""+lugar1.LUG_ID;

            persona.direccion = (string)dirEntr.GetText();
            persona.email1 = (string)correoEntr.GetText();
            persona.telefono1 = (string)telefonoEntr.GetText();
        }

        /// <summary>
        /// Problems are counted instead of returning early, so the base checks and the actor checks
        /// both run before the result is known.
        /// </summary>
        public override bool EsValido()
        {
            int incompletos = 0;
            if (!(base.EsValido()))
            {
                incompletos++;
            }

            bool listaIncompleta = false;
            foreach (Persona obj in this.ModeloActores)
            {
                // Each actor can add up to two problems, one for a blank first name and one for a
                // blank first surname, after trimming. The alert is shown only once.
                if (obj.nombres.Trim().Length == 0)
                {
                    incompletos++;
                    listaIncompleta = true;
                }
                if (obj.apellido1.Trim().Length == 0)
                {
                    incompletos++;
                    listaIncompleta = true;
                }
            }
            if (listaIncompleta)
            {
                base.DisplayAlert("Información", "Debe ingresar nombres y primer apellido para los actores", "OK");
            }
            // The duration check runs only when nothing else has failed. Total seconds are
            // computed as hours * 3600 + minutes * 60 + seconds, so 0, 1, 0 gives 60 and passes,
            // while 0, 0, 0 gives 0 and is rejected.
            if (incompletos == 0 && this.editDuracionHora.Value * 3600 + this.editDuracionMinuto.Value * 60 + this.editDuracionSegundo.Value == 0)
            {
                base.DisplayAlert("Información", "La duración de la obra no puede ser 0", "OK");
                incompletos++;
            }
            return incompletos == 0;
        }
    }
}
