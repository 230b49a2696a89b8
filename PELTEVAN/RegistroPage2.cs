using System;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace PELTEVAN
{
    /// <summary>
    /// Segunda parte del formulario de registro de usuarios, se tienen que llenar los campos
    /// de direccion, telefono, fax, con esto ya se tiene los campos basicos del registro de usuarios
    /// </summary>
    public class RegistroPage2 : ContentPage
    {
        /// <summary>
        /// string para saber que es un pais de colombia
        /// </summary>
        public static string PAIS_COLOMBIA="colombia";
        /// <summary>
        /// string para saber que es una nacionalidad de colombia
        /// </summary>
        public static string NACIONALIDAD_COLOMBIA = "colombiano";
        /// <summary>
        /// instancia de la página
        /// </summary>
        private static RegistroPage2 instance;
        /// <summary>
        /// botón para enviar la siguiente informacion
        /// </summary>
        private Button botonEnviar;
        /// <summary>
        /// persona actual con la que se trabaja
        /// </summary>
        private Persona personaActual;
        /// <summary>
        /// fecha de nacimiento
        /// </summary>
        private DatePicker fechaNacimiento;
        /// <summary>
        /// dirección
        /// </summary>
        private EntryHelp direccion;
        /// <summary>
        /// teléfono
        /// </summary>
        private EntryHelp telefono;
        /// <summary>
        /// teléfono alternativo
        /// </summary>
        private EntryHelp telefonoAlt;
        /// <summary>
        /// Fax
        /// </summary>
        private EntryHelp fax;
        /// <summary>
        /// picker tipo de documento
        /// </summary>
        private Picker pickerTipoDoc;
        /// <summary>
        /// picker nacionalidad
        /// </summary>
        private Picker pickerNacionalidad;
        /// <summary>
        /// picker sexo
        /// </summary>
        private Picker pickerSexo;
        /// <summary>
        /// picker educación
        /// </summary>
        private Picker pickerEducacion;
        /// <summary>
        /// picker país
        /// </summary>
        private Picker pickerPais;
        /// <summary>
        /// picker ciudad o lugar
        /// </summary>
        private Picker pickerCiudad;
        /// <summary>
        /// helper del tipo de documento
        /// </summary>
        private EntryHelp entryTipoDoc;
        /// <summary>
        /// helper del número de documento
        /// </summary>
        private EntryHelp numDoc;
        /// <summary>
        /// helper de la nacionalidad
        /// </summary>
        private EntryHelp entryNacionalidad;
        /// <summary>
        /// helper de fecha de nacimiento
        /// </summary>
        private EntryHelp entryFechaNacimiento;
        /// <summary>
        /// helper de sexo
        /// </summary>
        private EntryHelp entrySexo;
        /// <summary>
        /// helper para pais
        /// </summary>
        private EntryHelp entryPais;
        /// <summary>
        /// helper para ciudad
        /// </summary>
        private EntryHelp entryCiudad;
        /// <summary>
        /// stacktlayout del paso 2
        /// </summary>
        private StackLayout paso2;

        /// <summary>
        /// lista con tipos de documentos
        /// </summary>
        public static List<TIPOSDOCUMENTO> listTIPOSDOCUMENTO;
        /// <summary>
        /// lista con paises
        /// </summary>
        public static List<PAISES> listPAISES;
        /// <summary>
        /// lista de nivel educativo
        /// </summary>
        public static List<TIPONIVELEDUCATIVO> listTIPONIVELEDUCATIVO;
        /// <summary>
        /// lista de lugares o ciudades
        /// </summary>
        public static List<LUGAR> listLUGAR;

        /// <summary>
        /// constructor para la página de registro dos
        /// </summary>
        public RegistroPage2()
        {
            //se saca la informacion de la base de datos
            PeltevanDatabase singleton = PeltevanDatabase.getInstance();
            // The static lists are reloaded each time a page is built. The picker builders below
            // read them, so these lines must run before the Dar* calls.
            RegistroPage2.listTIPOSDOCUMENTO = singleton.GetTabla<TIPOSDOCUMENTO>("TIPOSDOCUMENTO", "TDO_NOM");
            RegistroPage2.listPAISES = singleton.GetTabla<PAISES>("PAISES", "PAI_NAC");
            RegistroPage2.listTIPONIVELEDUCATIVO = singleton.GetTabla<TIPONIVELEDUCATIVO>("TIPONIVELEDUCATIVO", "NEDU_NIVEL");
            RegistroPage2.listLUGAR = singleton.GetTabla<LUGAR>("LUGAR", "LUG_CIU");

            //fondo de la pagina
            Title = "Registro";
            BackgroundImage = App.TXT_IMG_FONDO;
            //Inicializar entradas


            botonEnviar = new Button
            {
                Text = "Enviar",
                TextColor = Color.White,
                BackgroundColor = App.COLOR_VERDE_PELTEVAN
            };
            //eventos a los botones
            botonEnviar.Clicked += ManejoEventoEnviar;

            //se los picker son creados de la mejor manera para facilidad de manejo
            this.pickerTipoDoc = RegistroPage2.DarPickerTipoDoc(1);
            this.pickerNacionalidad = RegistroPage2.DarPickerNacionalidad();
            this.pickerSexo = RegistroPage2.DarPickerSexo();
            this.pickerEducacion = RegistroPage2.DarPickerNivelEducativo();
            this.pickerPais = RegistroPage2.DarPickerPais();
            // Tipo 1 leaves the city picker empty. It is filled only when a home country is
            // chosen, through LlenarCiudad in the pickerPais handler.
            this.pickerCiudad = RegistroPage2.DarPickerCiudad(1);


            numDoc = new EntryHelp(this, new Entry { Placeholder = "* Número de documento" },true);
            numDoc.upperCase = true;
            fechaNacimiento = new DatePicker{ Format = "d"};
            direccion = new EntryHelp(this, new Entry { Placeholder = "* Dirección" },true);
            telefono = new EntryHelp(this, new Entry { Placeholder = "Teléfono" },false);
            telefonoAlt = new EntryHelp(this, new Entry { Placeholder = "Teléfono alternativo" },false);
            fax = new EntryHelp(this, new Entry { Placeholder = "Fax" },false);

            //asociar eventos de manejo de los pickers

            //este evento hace que si seleccionas una nacionalidad y esta es colombiana automaticamente 
            //pone el tipo de documento de colombiano
            pickerNacionalidad.SelectedIndexChanged += (object sender, EventArgs e) => {
                if (pickerNacionalidad.SelectedIndex >= 0)
                {
                    string pais = pickerNacionalidad.Items[pickerNacionalidad.SelectedIndex];
                    
                    // The nationality is compared case-insensitively with NACIONALIDAD_COLOMBIA,
                    // so "Colombiano" matches. Any other nationality limits the document types to
                    // passports.
                    if (pais.ToLower() == RegistroPage2.NACIONALIDAD_COLOMBIA)
                    {
                        RegistroPage2.LlenarPickerTipoDoc(this.pickerTipoDoc, true);
                    }
                    else {
                        RegistroPage2.LlenarPickerTipoDoc(this.pickerTipoDoc);
                    }
                }
            };

            //evento para llenar las ciudades del pais de domicilio elegido
            //y mostrar el picker de ciudad solo si el pais es colombia
            pickerPais.SelectedIndexChanged += (object sender, EventArgs e) => {
                if (pickerPais.SelectedIndex >= 0)
                {
                    string paisStr = pickerPais.Items[pickerPais.SelectedIndex];
                    //sacra el pais actual de la lista para saber el id del pais
                    PAISES pais = RegistroPage2.listPAISES.Find(
                        delegate (PAISES obj) {
                            // The name is compared as written, case included, while the Colombia
                            // check below ignores case. If two countries share a PAI_NOM, Find
                            // returns the first.
                            return (obj.PAI_NOM == pickerPais.Items[pickerPais.SelectedIndex]);
                        });
                    //llena las ciudades del pais elegido
                    RegistroPage2.LlenarCiudad(this.pickerCiudad, pais);

                    //si el pais es colombia se activa el pickerCiudad de lo contrari no
                    if (paisStr.ToLower() == RegistroPage2.PAIS_COLOMBIA)
                    {
                        this.entryCiudad.IsVisible = true;
                    }
                    else
                    {
                        this.entryCiudad.IsVisible = false;
                    }
                    // The city is required only while its field is shown.
                    this.entryCiudad.obligatorio = this.entryCiudad.IsVisible;
                }
            };



            entryTipoDoc = new EntryHelp(this, pickerTipoDoc,true);
            entryNacionalidad = new EntryHelp(this, pickerNacionalidad,true);
            // The birth date helper is built with its own label because the DatePicker has no
            // Title.
            entryFechaNacimiento = new EntryHelp(this, fechaNacimiento,"Fecha de nacimiento",true);
            entrySexo = new EntryHelp(this, pickerSexo,true);
            entryPais = new EntryHelp(this, pickerPais,true);
            entryCiudad = new EntryHelp(this, pickerCiudad,true);

            //se agregan a la vista los elementos, es un scroll para que si no caben en la pantalla lo puedas navegar
            this.paso2 = new StackLayout()
            {
                Spacing = 20,
                Padding = 25,
                VerticalOptions = LayoutOptions.Center,
                Children = {
                    new Label {Text="Por favor continue con estos campos, los campos con * son obligatorios.",
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,FontSize=Device.GetNamedSize (NamedSize.Medium, typeof(Label))},
                    entryNacionalidad,
                    entryTipoDoc,
                    numDoc,
                    entryFechaNacimiento,
                    entrySexo,
                    pickerEducacion,
                    entryPais,
                    entryCiudad,
                    direccion,
                    telefono,
                    telefonoAlt,
                    fax,
                    this.botonEnviar
                }
            };
            // The form is placed in a vertical ScrollView so fields that do not fit on the screen
            // can still be reached. EsValido casts Content to this exact shape.
            Content = new ScrollView { Content = this.paso2, Orientation = ScrollOrientation.Vertical};
        }

        /// <summary>
        /// evento que sucede cuando la pantalla aparece
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The send button is enabled again every time the page reappears.
            this.HabilitarBotones();
        }

        /// <summary>
        /// evento para habilitar los botones del formulaario
        /// </summary>
        public void HabilitarBotones()
        {
            botonEnviar.IsEnabled = true;
        }

        /// <summary>
        /// evento para poder darle al helper el piker de tipo de doc
        /// </summary>
        public static Picker DarPickerTipoDoc(int tipo) {
            return RegistroPage2.DarPickerTipoDoc("* Tipo de documento",tipo);
        }

        public static Picker DarPickerTipoDoc()
        {
            return RegistroPage2.DarPickerTipoDoc("* Tipo de documento",0);
        }

        /// <summary>
        /// evento para poder darle al helper el piker de tipo de doc
        /// </summary>
        public static Picker DarPickerTipoDoc(string label, int tipo)
        {
            Picker picker= new Picker {
              
                Title = label,
                VerticalOptions = LayoutOptions.CenterAndExpand};

            //se lena el picker con la informacion por parámetro que en este caso es la lista de tipos de documentos
            if (tipo == 0)
            {
                //si no existe se crea por algún problema
                if (RegistroPage2.listTIPOSDOCUMENTO == null)
                {
                    PeltevanDatabase singleton = PeltevanDatabase.getInstance();
                    RegistroPage2.listTIPOSDOCUMENTO = singleton.GetTabla<TIPOSDOCUMENTO>("TIPOSDOCUMENTO", "TDO_NOM");
                }
                foreach (TIPOSDOCUMENTO tipoDoc in RegistroPage2.listTIPOSDOCUMENTO)
                {
                    picker.Items.Add(tipoDoc.TDO_NOM);
                }
            }
            return picker;
        }

        /// <summary>
        /// llena el picker de tipo de documento segun si la nacionalidad es colombiana o no
        /// </summary>
        public static void LlenarPickerTipoDoc(Picker picker, bool colombiano=false)
        {
            // The items are cleared first so that changing nationality replaces the list instead
            // of appending to it. Clearing also drops the current selection.
            picker.Items.Clear();

            //si no existe se crea por algún problema
            if (RegistroPage2.listTIPOSDOCUMENTO == null)
            {
                PeltevanDatabase singleton = PeltevanDatabase.getInstance();
                RegistroPage2.listTIPOSDOCUMENTO = singleton.GetTabla<TIPOSDOCUMENTO>("TIPOSDOCUMENTO", "TDO_NOM");
            }
            if (colombiano)
            {
                foreach (TIPOSDOCUMENTO tipoDoc in RegistroPage2.listTIPOSDOCUMENTO)
                {
                    // Only document type names whose lowercase form contains "dula" are kept for
                    // Colombian nationals. With no such entry the picker stays empty.
                    if (tipoDoc.TDO_NOM.ToLower().Contains("dula"))
                    {
                        picker.Items.Add(tipoDoc.TDO_NOM);
                    }
                }
            }
            else {
                foreach (TIPOSDOCUMENTO tipoDoc in RegistroPage2.listTIPOSDOCUMENTO)
                {
                    // Every other nationality keeps only the names containing "pasap". A name with
                    // neither substring never appears for anyone.
                    if (tipoDoc.TDO_NOM.ToLower().Contains("pasap"))
                    {
                        picker.Items.Add(tipoDoc.TDO_NOM);
                    }
                }
            }

        }

        public static Picker DarPickerNacionalidad(string predeter)
        {
            return RegistroPage2.DarPickerNacionalidad("* Nacionalidad", predeter);
        }

        public static Picker DarPickerNacionalidad()
        {
            return RegistroPage2.DarPickerNacionalidad("* Nacionalidad", null);
        }
        /// <summary>
        /// funcion que selecciona un valor de algún picker
        /// </summary>
        /// <param name="picker">El picker sobre el que se seleccionará el valor</param>
        /// <param name="predeter">El valor que se seleccionará</param>
        public static void seleccionarValor(Picker picker,string predeter){
            // A null value leaves the selection unchanged. Matching ignores case and selects only
            // the first matching item.
            if (predeter == null) { return; }
            predeter = predeter.ToLower();
            //se recorre cada item
            for (int i = 0; i < picker.Items.Count; i++)
            {
                if (picker.Items[i].ToLower() == predeter)
                {
                    // Setting SelectedIndex raises the picker's SelectedIndexChanged, so any
                    // handler attached to it runs from here.
                    picker.SelectedIndex = i;
                    return;
                }
            }
        }

        public static Picker DarPickerNacionalidad(string label, string predeter)
        {
            Picker picker = new Picker
            {
                
                Title = label,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            //se lena el picker
            foreach (PAISES pais in RegistroPage2.listPAISES)
            {
                picker.Items.Add(pais.PAI_NAC);
            }

            return picker;
        }

        public static Picker DarPickerSexo()
        {
            return RegistroPage2.DarPickerSexo("* Sexo");
        }

        public static Picker DarPickerSexo(string label)
        {
            
            Picker picker = new Picker {
                
                Title = label,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            picker.Items.Add("MASCULINO");
            picker.Items.Add("FEMENINO");
            return picker;
        }

        public static Picker DarPickerNivelEducativo()
        {
            return RegistroPage2.DarPickerNivelEducativo("Nivel educativo");
        }

        public static Picker DarPickerNivelEducativo(string label)
        {
            Picker picker = new Picker
            {
                Title = label,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            foreach (TIPONIVELEDUCATIVO nivel in RegistroPage2.listTIPONIVELEDUCATIVO)
            {
                picker.Items.Add(nivel.NEDU_NIVEL);
            }
            
            
            return picker;
        }

        public static Picker DarPickerPais()
        {
            return RegistroPage2.DarPickerPais("* País de domicilio");
        }

        public static Picker DarPickerPais(string label)
        {
            Picker picker = new Picker {
                
                Title = label,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            foreach (PAISES pais in RegistroPage2.listPAISES)
            {
                picker.Items.Add(pais.PAI_NOM);
            }
            
            
            return picker;
        }

        public static Picker DarPickerCiudad(int tipo)
        {
            return RegistroPage2.DarPickerCiudad("* Ciudad de domicilio",tipo);
        }

        public static Picker DarPickerCiudad()
        {
            return RegistroPage2.DarPickerCiudad("* Ciudad de domicilio",0);
        }

        public static Picker DarPickerCiudad(string label, int tipo)
        {
            Picker picker = new Picker
            {
                
                Title = label,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            //se agregan todas las ciudades de forma estándar que es 0

            if (tipo == 0)
            {
                foreach (LUGAR lugar in RegistroPage2.listLUGAR)
                {
                    picker.Items.Add(lugar.LUG_CIU);
                }
            }
            return picker;
        }

        public static void LlenarCiudad(Picker picker, PAISES pais) {
            picker.Items.Clear();
            //se buscan todos los elementos que se geeran
            foreach (LUGAR lugar in RegistroPage2.listLUGAR)
            {
                // The filter matches cities by the country's PAI_ID against LUG_PAI.
                if (lugar.LUG_PAI == pais.PAI_ID)
                {
                    picker.Items.Add(lugar.LUG_CIU);
                }
            }
            // The first city is selected so the city picker always has a selection whenever the
            // country has at least one city. With no cities, nothing is selected.
            if (picker.Items.Count > 0)
            {
                picker.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// reiniciar la pantalla y llenar los datos necesarios
        /// </summary>
        /// <param name="per">Persona.</param>
        public void Reiniciar(Persona per)
        {
            try
            {
                personaActual = per;
                // A non-null person has its saved values loaded into the fields and their errors
                // hidden. A null person resets every field.
                if (personaActual != null)
                {
                    numDoc.SetText(personaActual.numeroDocumento);
                    numDoc.EsconderError();
                    direccion.SetText(personaActual.direccion);
                    direccion.EsconderError();
                    telefono.SetText(personaActual.telefono1);
                    telefono.EsconderError();
                    telefonoAlt.SetText(personaActual.telefono2);
                    fax.SetText(personaActual.fax);


                    entryTipoDoc.SetText(personaActual.tipoDocumento);
                    entryTipoDoc.EsconderError();
                    entryNacionalidad.SetText(personaActual.nacionalidad);
                    entryNacionalidad.EsconderError();
                    entryFechaNacimiento.SetText(personaActual.fechNacimiento);
                    entryFechaNacimiento.EsconderError();
                    entrySexo.SetText(personaActual.genero);
                    entrySexo.EsconderError();
                    entryPais.SetText(personaActual.pais);
                    entryPais.EsconderError();
                    entryCiudad.EsconderError();
                }
                else
                {
                    numDoc.Reiniciar();
                    
                    direccion.Reiniciar();
                    telefono.Reiniciar();
                    telefonoAlt.Reiniciar();
                    fax.Reiniciar();
                    entryTipoDoc.Reiniciar();
                    entryNacionalidad.Reiniciar();
                    entryFechaNacimiento.Reiniciar();
                    entrySexo.Reiniciar();
                    entryPais.Reiniciar();
                    entryCiudad.Reiniciar();
                }
                // Preselecting the Colombian nationality here raises SelectedIndexChanged, which
                // is what first fills the document type picker. That picker is built empty because
                // it is created with tipo 1, so without a nationality it has no items.
                if (pickerNacionalidad.SelectedIndex < 0)
                {
                    seleccionarValor(pickerNacionalidad, NACIONALIDAD_COLOMBIA);
                }

                // Selecting Colombia as the home country raises the pickerPais handler, which
                // loads that country's cities, selects the first one and shows the city field.
                if (pickerPais.SelectedIndex < 0)
                {
                    seleccionarValor(pickerPais, PAIS_COLOMBIA);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Valida el formulario para saber que se puede enviar
        /// </summary>
        public bool EsValido()
        {
            //busqueda en los elementos que en este caso son entryhelp
            var stack = ((StackLayout)((ScrollView)Content).Content).Children;
            int contador = 0;
            foreach (View elemento in stack)
            {
                //si es un entryhelp y no es válido el entry esta vacío y se detecta como el stacklayout tiene un error
                if (elemento.GetType() == typeof(EntryHelp) && !((EntryHelp)elemento).EsValido()) {
                    contador++;
                }
            }

            //manejo del teléfono alternativo para que no se ingrese el mismo
            if (((string)this.telefonoAlt.GetText()).Length>0 && ((string)this.telefonoAlt.GetText()).Trim().ToLower() == ((string)this.telefono.GetText()).Trim().ToLower())
            {
                this.telefonoAlt.MostrarError("El teléfono alternativo debe ser diferente al principal");
                contador++;
            }

            //no se puede registrar una fecha de nacimiento del día de hoy para adelante
            DateTime fechaFormulario = this.fechaNacimiento.Date;
            // DatePicker.Date carries midnight, so it is compared with today's midnight: today's
            // date and any later date fail.
            DateTime fechaNow = DateTime.Today;
            if (fechaFormulario >= fechaNow) {
                this.entryFechaNacimiento.MostrarError("La fecha debe ser menor a la actual");
                contador++;
            }
            // Every check runs even after an earlier failure, so all error messages show at once.
            // The form is valid only when no check failed.
            return contador == 0;

        }

        /// <summary>
        /// retorna una instancia de la página
        /// </summary>
        /// <returns>The page.</returns>
        public static Page GetPage(Persona per)
        {
            // A new page is built on every call and kept in the static instance field.
            instance = new RegistroPage2();
            instance.Reiniciar(per);
            return instance;
        }

        /// <summary>
        /// evento que se llama cuando se quiere enviar la informacion del usuario
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        async void ManejoEventoEnviar(object sender, EventArgs args)
        {
            //se deshabilita el botón antes de procesar
            ((Button)sender).IsEnabled = false;

                //validacion fomulario
                if (this.EsValido())
                {
                var tipoDoc = RegistroPage2.listTIPOSDOCUMENTO.Find(
                    delegate (TIPOSDOCUMENTO elemento) {
                        // The selected name is mapped back to its row to send TDO_ID instead of
                        // the visible text. This relies on EsValido having rejected an empty
                        // selection through the required EntryHelp.
                        return (elemento.TDO_NOM == pickerTipoDoc.Items[pickerTipoDoc.SelectedIndex]);
                    });
                personaActual.tipoDocumento = tipoDoc.TDO_ID.ToString();
                personaActual.numeroDocumento = (string)numDoc.GetText();

                var pais = RegistroPage2.listPAISES.Find(
                    delegate (PAISES pais2) {
                        // The nationality is stored as the PAI_ID of the first country whose
                        // PAI_NAC equals the selected text.
                        return (pais2.PAI_NAC == pickerNacionalidad.Items[pickerNacionalidad.SelectedIndex]);
                    });
                personaActual.nacionalidad = pais.PAI_ID.ToString();
                personaActual.fechNacimiento = (DateTime)this.entryFechaNacimiento.GetText();
                // Gender is sent as the picker index: 0 is MASCULINO and 1 is FEMENINO, in the
                // order DarPickerSexo adds them.
                personaActual.genero = pickerSexo.SelectedIndex;

                //en el nivel educativo ya en este caso no se hace validacion se puede poner vacio por las ppeticiones del cliente
                TIPONIVELEDUCATIVO nivelEducativo = null;
                // Education is optional. When nothing is selected, nivelEducativo on the person
                // keeps whatever value it already had.
                if (pickerEducacion.SelectedIndex >= 0)
                {
                    nivelEducativo = RegistroPage2.listTIPONIVELEDUCATIVO.Find(
                    delegate (TIPONIVELEDUCATIVO nivel) {
                        return (nivel.NEDU_NIVEL == pickerEducacion.Items[pickerEducacion.SelectedIndex]);
                    });
                    personaActual.nivelEducativo = (Int32)nivelEducativo.NEDU_ID;
                }

                //se tiene informacion de ciudad y pais
                PAISES paisDomicilio = RegistroPage2.listPAISES.Find(
                    delegate (PAISES pais3) {
                        return (pais3.PAI_NOM == pickerPais.Items[pickerPais.SelectedIndex]);
                    });
                personaActual.pais = paisDomicilio.PAI_ID.ToString();
                LUGAR ciudadDomicilio = RegistroPage2.listLUGAR.Find(
                    delegate (LUGAR lugar) {
                        // The city is looked up by name across all countries, so two cities with
                        // the same LUG_CIU resolve to the first one in listLUGAR. A home country
                        // without cities leaves no city.
                        return (pickerCiudad.SelectedIndex >= 0 && lugar.LUG_CIU == pickerCiudad.Items[pickerCiudad.SelectedIndex]);
                    });
                personaActual.lugar = ciudadDomicilio?.LUG_ID.ToString();
                
                personaActual.direccion = (string)direccion.GetText();
                personaActual.telefono1 = (string)telefono.GetText();
                personaActual.telefono2 = (string)telefonoAlt.GetText();
                personaActual.fax = (string)fax.GetText();

                //eventos
                App.getInstance().indicadorOn();
                // The busy indicator surrounds only the network call, so it is switched off before
                // any alert is shown.
                RespuestaRegUsuario respuesta = await HttpClientHelper.registrarUsuario(this.personaActual);
                App.getInstance().indicadorOff();
                if (respuesta != null)
                {
                    // Only the literal code "OK" counts as success. Any other code shows the
                    // server's texto, and a null reply shows a generic retry message.
                    if ("OK" == respuesta.codigo)
                    {
                        //ok
                        Sesion.GetInstance().persona = this.personaActual;
                        await DisplayAlert("Información", "Registro realizado con éxito", "OK");
                        //atrás de verdad
                        await Navigation.PopToRootAsync();
                    }
                    else
                    {
                        await DisplayAlert("Información", "Se presentó error: " + respuesta.texto, "OK");
                    }
                }
                else
                {
                    await DisplayAlert("Información", "Se presentó un error, intente nuevamente", "OK");
                }
            }
            else
            {
                await DisplayAlert("Información", "Por favor revise los campos", "OK");
            }

            ((Button)sender).IsEnabled = true;
        }

    }
}
