/*
 * Loads the one stored Persona row from the local PeltevanDatabase, shows it in an editable form
 * and sends the edited person to the server. The constructor loads four lookup tables into static
 * lists, builds pickers from them and wraps each control in an EntryHelp that carries its required
 * flag and validation, then calls datosPersona to fill the controls. Picker handlers chain: a
 * nationality choice refills the document-type picker, and a country choice refills the city
 * picker and decides whether the city is shown and required. On submit, EsValido checks the
 * wrappers, and ManejoEventoEnviar maps each selected name back to a table id, posts the person
 * and, on an "OK" code, saves it to the session and the local table.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PELTEVAN
{
	public class ActualizaRegistroPage : ContentPage
	{
		// Instancia de la pagina
		private static Page instance;
		/// <summary>
		/// Row read by datosPersona that every edit is written into; the Toggled handler of the
		/// newsletter switch writes into it at once, not only on submit, hence its null checks.
		/// </summary>
		private Persona personaActual;
		private Button botonEnviar;
		private EntryHelp confirmaClave;
		private EntryHelp clave;
		private EntryHelp correo;
		private EntryHelp correoAlt;
		private EntryHelp nombres;
		private EntryHelp primerApellido;
		private EntryHelp segundoApellido;
		private Switch enviarBoletin;
		private StackLayout paso1;
		private DatePicker fechaNacimiento;
		private EntryHelp direccion;
		private EntryHelp telefono;
		private EntryHelp telefonoAlt;
		private EntryHelp fax;
		private Picker pickerTipoDoc;
		private Picker pickerNacionalidad;
		private Picker pickerSexo;
		private Picker pickerEducacion;
		private Picker pickerPais;
		private Picker pickerCiudad;

		/// <summary>
		/// EntryHelp wrappers around pickers and the date picker, so they are laid out and
		/// validated like the text entries.
		/// </summary>
		private EntryHelp entryTipoDoc, numDoc, entryNacionalidad, entryFechaNacimiento, entrySexo, entryPais, entryCiudad;

		/// <summary>
		/// Compared with lowercased picker text, so both values must stay lowercase to ever match.
		/// </summary>
		public static String PAIS_COLOMBIA = "colombia", NACIONALIDAD_COLOMBIA = "colombiano";

		/// <summary>
		/// Static lists shared by every instance and by the static picker builders; each
		/// constructor reloads them. Only the document-type helpers reload their list when it is
		/// null, so the others expect the constructor to have run first.
		/// </summary>
		public static List<TIPOSDOCUMENTO> listTIPOSDOCUMENTO;
		public static List<PAISES> listPAISES;
		public static List<TIPONIVELEDUCATIVO> listTIPONIVELEDUCATIVO;
		public static List<LUGAR> listLUGAR;

		public ActualizaRegistroPage ()
		{
			// The lists must be loaded before the Dar... builders below, which read them.
			PeltevanDatabase database = PeltevanDatabase.getInstance ();
			listTIPOSDOCUMENTO = database.GetTabla<TIPOSDOCUMENTO> ("TIPOSDOCUMENTO", "TDO_NOM");
			listPAISES = database.GetTabla<PAISES> ("PAISES", "PAI_NAC");
			listTIPONIVELEDUCATIVO = database.GetTabla<TIPONIVELEDUCATIVO> ("TIPONIVELEDUCATIVO", "NEDU_NIVEL");
			listLUGAR = database.GetTabla<LUGAR> ("LUGAR", "LUG_CIU");

			Title = "Actualizar datos";
			BackgroundImage = App.TXT_IMG_FONDO;

			// The primary email is read-only here; it is read only for the check in EsValido that
			// the alternate email differs from it.
			correo = new EntryHelp (this, new Entry { Placeholder = "* Email", IsEnabled = false }, App.PATRON_CORREO, "No es un correo válido", true);
			nombres = new EntryHelp (this, new Entry { Placeholder = "* Nombres" }, true);
			nombres.upperCase = true;
			primerApellido = new EntryHelp (this, new Entry { Placeholder = "* Primer apellido" }, true);
			primerApellido.upperCase = true;
			segundoApellido = new EntryHelp (this, new Entry { Placeholder = "Segundo apellido" }, false);
			segundoApellido.upperCase = true;

			// Any tipo other than 0 returns an empty picker; it is filled later by
			// LlenarPickerTipoDoc according to the nationality.
			pickerTipoDoc = DarPickerTipoDoc (1);
			pickerNacionalidad = DarPickerNacionalidad ();
			// Disabled, so the nationality always comes from the stored person.
			pickerNacionalidad.IsEnabled = false;
			pickerSexo = DarPickerSexo ();
			pickerEducacion = DarPickerNivelEducativo ();
			pickerPais = DarPickerPais ();
			// Empty for the same reason as the document picker; LlenarCiudad fills it for the
			// chosen country.
			pickerCiudad = DarPickerCiudad (1);

			var entryNumDoc = new Entry { Placeholder = "* Número de documento" };
			numDoc = new EntryHelp (this, entryNumDoc, true);
			// The document number is read-only as well, like the nationality and, further down,
			// the document type.
			entryNumDoc.IsEnabled = false;
			fechaNacimiento = new DatePicker { Format = "d" };
			direccion = new EntryHelp (this, new Entry { Placeholder = "* Dirección" }, true);

			telefono = new EntryHelp (this, new Entry { Placeholder = "Teléfono" }, false);

			telefonoAlt = new EntryHelp (this, new Entry { Placeholder = "Teléfono alternativo" }, false);

			fax = new EntryHelp (this, new Entry { Placeholder = "Fax" }, false);

			// Restricts the document types to the chosen nationality: a name equal to
			// NACIONALIDAD_COLOMBIA after lowercasing selects the first filter of
			// LlenarPickerTipoDoc, and any other name selects the second.
			pickerNacionalidad.SelectedIndexChanged += (sender, e) => 
			{
				// SelectedIndex is -1 while nothing is chosen; indexing Items with it would throw.
				if (pickerNacionalidad.SelectedIndex >= 0) {
					string nacionalidadSelect = pickerNacionalidad.Items [pickerNacionalidad.SelectedIndex];
					if (nacionalidadSelect.ToLower () == NACIONALIDAD_COLOMBIA) {
						LlenarPickerTipoDoc (pickerTipoDoc, true);
					} else {
						LlenarPickerTipoDoc (pickerTipoDoc, false);
					}
				}
			};

			pickerPais.SelectedIndexChanged += (sender, e) => 
			{
				if (pickerPais.SelectedIndex >= 0) {
					string paisSelect = pickerPais.Items [pickerPais.SelectedIndex];
					// The picker lists PAI_NOM in listPAISES order, so the name finds the country;
					// with duplicate names Find returns the first.
					PAISES pais = listPAISES.Find ((PAISES pa) => pa.PAI_NOM == pickerPais.Items [pickerPais.SelectedIndex]);
					LlenarCiudad (pickerCiudad, pais);
					if (paisSelect.ToLower () == PAIS_COLOMBIA) {
						// The city field is shown only for Colombia. For other countries it is
						// hidden but still filled by LlenarCiudad, and required only when shown.
						this.entryCiudad.IsVisible = true;
					} else {
						this.entryCiudad.IsVisible = false;
					}
					// Keeps the required flag in step with visibility so a hidden city never
					// blocks validation.
					this.entryCiudad.obligatorio = this.entryCiudad.IsVisible;
				}
			};

			// The handlers above read this.entryCiudad, which is only assigned below, so neither
			// picker may change before these wrappers exist.
			pickerTipoDoc.IsEnabled = false;
			this.entryTipoDoc = new EntryHelp (this, pickerTipoDoc, true);
			this.entryNacionalidad = new EntryHelp (this, pickerNacionalidad, true);
			// A DatePicker has no placeholder, so its caption is passed as a separate argument.
			this.entryFechaNacimiento = new EntryHelp (this, fechaNacimiento, "Fecha de nacimiento", true);
			this.entrySexo = new EntryHelp (this, pickerSexo, true);
			this.entryPais = new EntryHelp (this, pickerPais, true);
			this.entryCiudad = new EntryHelp (this, pickerCiudad, true);

			botonEnviar = new Button {
				Text = "Actualizar",
				TextColor = Color.White,
				BackgroundColor = App.COLOR_VERDE_PELTEVAN,
			};

			botonEnviar.Clicked += ManejoEventoEnviar;



			clave = new EntryHelp (this, new Entry { Placeholder = "* Clave", IsPassword = true }, true);

			confirmaClave = new EntryHelp (this, new Entry { Placeholder = "* Confirmación clave", IsPassword = true }, true);

			correoAlt = new EntryHelp (this, new Entry { Placeholder = "* Email alternativo" }, App.PATRON_CORREO, "No es un correo válido", true);

			var enviarBoletinLbl = new Label {
				Text = "Enviar boletín",
				HorizontalOptions = LayoutOptions.Start,
				FontSize = App.SIZE_TXT_MEDIANO,
				TextColor = Color.White,
			};

			enviarBoletin = new Switch () { HorizontalOptions = LayoutOptions.EndAndExpand, IsToggled = true };

			// Updates the label and the person as soon as the switch moves, before any validation.
			enviarBoletin.Toggled += (object sender, ToggledEventArgs e) => 
			{
				if (enviarBoletin.IsToggled) {
					if (personaActual != null) {
						personaActual.recibirBoletin = true;
					}
					enviarBoletinLbl.Text = "Enviar boletín";
				} else {
					if (personaActual != null) {
						personaActual.recibirBoletin = false;
					}
					enviarBoletinLbl.Text = "No enviar nada";
				}
			};

			// A star column for the label and an auto column for the switch keep the switch at the
			// right edge.
			var enviarBoletinGrid = new Grid () {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnSpacing = 5.0, Padding = 0.0,
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) },
					new ColumnDefinition { Width = GridLength.Auto },
				}
			};
			enviarBoletinGrid.Children.Add (enviarBoletinLbl, 0, 0);
			enviarBoletinGrid.Children.Add (enviarBoletin, 1, 0);

			// The order of Children is both the on-screen order and the order in which EsValido
			// checks the fields.
			paso1 = new StackLayout {
				Spacing = 20,
				Padding = 25,
				VerticalOptions = LayoutOptions.Center,
				Children = {
					new Label {
						Text = "Por favor diligencie los campos que se muestran a continuación, los campos con * son obligatorios.", 
						VerticalOptions = LayoutOptions.CenterAndExpand,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
						TextColor = Color.White,
					},
					correo,
					enviarBoletinGrid,
					correoAlt,
					nombres,
					primerApellido,
					segundoApellido,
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
					botonEnviar,
				}
			};

			// EsValido casts Content to ScrollView and its Content to StackLayout, so this nesting
			// must be kept.
			Content = new ScrollView {
				Content = paso1,
				Orientation = ScrollOrientation.Vertical
			};

			// Runs last because it writes into every picker and wrapper built above. Setting the
			// country also fires the pickerPais handler, which needs entryCiudad to exist.
			datosPersona ();
		}

		/// <summary>
		/// Fills the form from the stored person; the ids it holds as strings are turned back into
		/// display names through the static lists, e.g. nacionalidad "5" becomes 5 and selects the
		/// country whose PAI_ID is 5.
		/// </summary>
		private void datosPersona()
		{
			PeltevanDatabase database = PeltevanDatabase.getInstance ();

			List<Persona> ls = database.GetTabla<Persona> ("Persona", null);

			// Takes the first row; an empty table throws ArgumentOutOfRangeException here.
			personaActual = ls [0];

			this.correo.SetText (personaActual.email1);
			this.correoAlt.SetText (personaActual.email2);
			this.nombres.SetText (personaActual.nombres);
			this.primerApellido.SetText (personaActual.apellido1);
			this.segundoApellido.SetText (personaActual.apellido2);


			this.numDoc.SetText (personaActual.numeroDocumento);

			this.direccion.SetText (personaActual.direccion);
			this.telefono.SetText (personaActual.telefono1);
			this.telefonoAlt.SetText (personaActual.telefono2);
			this.entryFechaNacimiento.SetText (personaActual.fechNacimiento);
			this.fax.SetText (personaActual.fax);
			// A person with no stored choice keeps the switch's default, on.
			this.enviarBoletin.IsToggled = personaActual.recibirBoletin ?? true;

			// Convert.ToInt16 gives 0 for a null string and throws FormatException for text that
			// is not a number.
			PAISES pais = listPAISES.Find ((PAISES p2) => p2.PAI_ID == Convert.ToInt16(personaActual.nacionalidad));
			if (pais != null) {
				this.entryNacionalidad.SetText (pais.PAI_NAC);
				// Fills the document-type list for the stored nationality before the document type
				// is set below, so its name is among the choices.
				LlenarPickerTipoDoc (this.pickerTipoDoc, (pais.PAI_ID == 1) );
			}

			TIPOSDOCUMENTO tipoDoc = listTIPOSDOCUMENTO.Find ((tDoc) => tDoc.TDO_ID == Convert.ToInt16(personaActual.tipoDocumento));

			if (tipoDoc != null) {
				this.entryTipoDoc.SetText (tipoDoc.TDO_NOM);
			}

			TIPONIVELEDUCATIVO tipoNivForm = listTIPONIVELEDUCATIVO.Find ((tNiv) => tNiv.NEDU_ID == Convert.ToInt16(personaActual.nivelEducativo));

			if (tipoNivForm != null) {
				// IndexOf gives -1 for a name that is not listed, which leaves the picker with no
				// selection.
				this.pickerEducacion.SelectedIndex = this.pickerEducacion.Items.IndexOf(tipoNivForm.NEDU_NIVEL);
			}

			// A person with no matching city leaves the country and city pickers unset.
			LUGAR ciudad = listLUGAR.Find ((lugar) => lugar.LUG_ID == Convert.ToInt16 (personaActual.lugar));

			if (ciudad != null) {
				PAISES pais2 = listPAISES.Find ((p1) => p1.PAI_ID == ciudad.LUG_PAI);

				this.entryPais.SetText (pais2.PAI_NOM);

				// LlenarCiudad selects the first city of the country; the stored city is then set
				// over it.
				LlenarCiudad (this.pickerCiudad, pais2);
				this.entryCiudad.SetText (ciudad.LUG_CIU);
			}

			// The stored genero is the picker index itself (0 for the first item, 1 for the
			// second), as ManejoEventoEnviar writes SelectedIndex back; a null genero makes .Value
			// throw InvalidOperationException.
			this.pickerSexo.SelectedIndex = personaActual.genero.Value;
		}

		/// <summary>
		/// Re-enables the submit button each time the page shows again.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing ();

			HabilitarBotones ();
		}

		public void HabilitarBotones()
		{
			this.botonEnviar.IsEnabled = true;
		}

		/// <summary>
		/// Counts failing fields instead of stopping at the first, so every EsValido call on a
		/// wrapper runs and can show its error. The exact type test skips subclasses of EntryHelp
		/// and plain controls such as pickerEducacion and the newsletter grid.
		/// </summary>
		public bool EsValido ()
		{
			var children = ((StackLayout)((ScrollView)Content).Content).Children;

			int errores = 0;

			foreach (var child in children) 
			{
				if (child.GetType () == typeof(EntryHelp)) {
					if (!((EntryHelp)child).EsValido()) {
						errores++;
					}
				}
			}

			if (((ScrollView)Content).Content == paso1) {
				if ((string)clave.GetText () != (string)confirmaClave.GetText ()) {
					confirmaClave.MostrarError ("La clave no coincide");
					errores++;
				}

				if (((string)correo.GetText ()).Trim ().ToLower() == ((string)correoAlt.GetText ()).Trim ().ToLower()) {
					correoAlt.MostrarError ("Los correos no pueden ser iguales");
					errores++;
				}
			}

			return errores == 0;
		}

		/// <summary>
		/// Each call builds a new page and keeps it in the static instance field.
		/// </summary>
		public static Page GetPage ()
		{
			instance = new ActualizaRegistroPage ();

			return instance;
		}

		public static Picker DarPickerTipoDoc(int tipo)
		{
			return DarPickerTipoDoc ("* Tipo de documento" , tipo);
		}

		public static Picker DarPickerTipoDoc()
		{
			return DarPickerTipoDoc ("* Tipo de documento", 0);
		}

		/// <summary>
		/// tipo 0 lists every document type; any other value returns the picker empty.
		/// </summary>
		public static Picker DarPickerTipoDoc(String label, int tipo)
		{
			Picker picker = new Picker {
				Title = label,
				VerticalOptions = LayoutOptions.CenterAndExpand,
			};

			if (tipo == 0) {

				if (listTIPOSDOCUMENTO == null) {
					PeltevanDatabase database = PeltevanDatabase.getInstance ();
					listTIPOSDOCUMENTO = database.GetTabla<TIPOSDOCUMENTO> ("TIPOSDOCUMENTO", "TDO_NOM");
				}

				foreach (TIPOSDOCUMENTO elemento in listTIPOSDOCUMENTO) {
					picker.Items.Add (elemento.TDO_NOM);
				}

			}

			return picker;
		}

		/// <summary>
		/// Used with List.Find to map the shown name back to its row; needs a selection, since
		/// index -1 would throw.
		/// </summary>
		private bool EsTipoDocSeleccionado (TIPOSDOCUMENTO elemento) =>
			elemento.TDO_NOM == pickerTipoDoc.Items [pickerTipoDoc.SelectedIndex];

		/// <summary>
		/// Replaces the items with the cities whose LUG_PAI equals the country's PAI_ID, in
		/// listLUGAR order, then selects the first if there is one.
		/// </summary>
		public static void LlenarCiudad(Picker picker, PAISES pais)
		{
			picker.Items.Clear ();
			foreach (LUGAR lugar in listLUGAR) {
				if (lugar.LUG_PAI == pais.PAI_ID) {
					picker.Items.Add (lugar.LUG_CIU);
				}
			}

			if (picker.Items.Count > 0) {
				picker.SelectedIndex = 0;
			}
		}

		private bool EsNacionalidadSeleccionada (PAISES pais) =>
			pais.PAI_NAC == pickerNacionalidad.Items [pickerNacionalidad.SelectedIndex];

		/// <summary>
		/// Lowercases each document-type name and keeps it only if it contains "dula" (first case)
		/// or "pasap" (second case); names with neither are never offered.
		/// </summary>
		public static void LlenarPickerTipoDoc(Picker picker, bool colombiano)
		{
			picker.Items.Clear ();
			if (listTIPOSDOCUMENTO == null) {
				PeltevanDatabase database = PeltevanDatabase.getInstance ();
				listTIPOSDOCUMENTO = database.GetTabla<TIPOSDOCUMENTO> ("TIPOSDOCUMENTO", "TDO_NOM");
			}

			if (colombiano) {
				foreach (TIPOSDOCUMENTO elemento in listTIPOSDOCUMENTO) {
					if (elemento.TDO_NOM.ToLower ().Contains ("dula")) {
						picker.Items.Add (elemento.TDO_NOM);
					}
				}
			} else {
				foreach (TIPOSDOCUMENTO elemento in listTIPOSDOCUMENTO) {
					if (elemento.TDO_NOM.ToLower ().Contains ("pasap")) {
						picker.Items.Add (elemento.TDO_NOM);
					}
				}
			}
		}



		public static Picker DarPickerNacionalidad(string predeter)
		{
			return DarPickerNacionalidad ("* Nacionalidad", predeter);
		}

		public static Picker DarPickerNacionalidad()
		{
			return DarPickerNacionalidad ("* Nacionalidad", null);
		}

		/// <summary>
		/// Selects the first item whose lowercased text equals predeter exactly, so predeter must
		/// already be lowercase; a null or unmatched value leaves the selection as it was.
		/// </summary>
		public static void seleccionarValor(Picker picker, string predeter)
		{
			if (predeter == null) {
				return;
			}

			for(int i=0; i < picker.Items.Count ; i++)
			{
				if (picker.Items [i].ToLower () == predeter) {
					picker.SelectedIndex = i;
					return;
				}
			}
		}

		/// <summary>
		/// Lists PAI_NAC for every country in listPAISES order.
		/// </summary>
		public static Picker DarPickerNacionalidad(String label, string predeter)
		{
			Picker picker = new Picker {
				Title = label,
				VerticalOptions = LayoutOptions.CenterAndExpand,
			};
				
			foreach (PAISES pais in listPAISES) {
				picker.Items.Add (pais.PAI_NAC);
			}

			return picker;
		}

		private bool EsNivelSeleccionado (TIPONIVELEDUCATIVO nivel) =>
			nivel.NEDU_NIVEL == pickerEducacion.Items [pickerEducacion.SelectedIndex];

		/// <summary>
		/// Fixed two items whose index is what gets stored as genero.
		/// </summary>
		public static Picker DarPickerSexo()
		{
			return DarPickerSexo ("* Sexo");
		}

		public static Picker DarPickerSexo(String label)
		{
			Picker picker = new Picker {
				Title = label,
				VerticalOptions = LayoutOptions.CenterAndExpand,
			};

			picker.Items.Add ("MASCULINO");
			picker.Items.Add ("FEMENINO");

			return picker;
		}

		public static Picker DarPickerNivelEducativo()
		{
			return DarPickerNivelEducativo ("Nivel educativo");
		}

		public static Picker DarPickerNivelEducativo(String label)
		{
			Picker picker = new Picker {
				Title = label,
				VerticalOptions = LayoutOptions.CenterAndExpand,
			};

			// Needs listTIPONIVELEDUCATIVO loaded; this builder does not reload it.
			foreach (TIPONIVELEDUCATIVO nivel in listTIPONIVELEDUCATIVO) {
				picker.Items.Add (nivel.NEDU_NIVEL);
			}

			return picker;
		}

		public static Picker DarPickerPais()
		{
			return DarPickerPais ("* País de domicilio");
		}

		public static Picker DarPickerPais(String label)
		{
			Picker picker = new Picker {
				Title = label,
				VerticalOptions = LayoutOptions.CenterAndExpand,
			};
			foreach (PAISES pais in listPAISES) {
				picker.Items.Add (pais.PAI_NOM);
			}

			return picker;
		}

		/// <summary>
		/// Matches by PAI_NOM; with duplicate names Find returns the first.
		/// </summary>
		private bool EsPaisSeleccionado (PAISES pais) =>
			pais.PAI_NOM == pickerPais.Items [pickerPais.SelectedIndex];

		public static Picker DarPickerCiudad(int tipo)
		{
			return DarPickerCiudad ("* Ciudad de domicilio", tipo);
		}

		public static Picker DarPickerCiudad()
		{
			return DarPickerCiudad ("* Ciudad de domicilio", 0);
		}

		/// <summary>
		/// Same tipo rule as DarPickerTipoDoc: 0 lists every city, any other value leaves the
		/// picker empty.
		/// </summary>
		public static Picker DarPickerCiudad(String label, int tipo)
		{
			Picker picker = new Picker {
				Title = label,
				VerticalOptions = LayoutOptions.CenterAndExpand,
			};


			if (tipo == 0) {

				foreach (LUGAR lugar in listLUGAR) {
					picker.Items.Add (lugar.LUG_CIU);
				}
			}

			return picker;
		}

		/// <summary>
		/// Disables the button so a second tap cannot send again while the request is awaited. Each
		/// selected name is mapped back to its table id with List.Find; a missing match gives null,
		/// and the exception that follows is caught and shown as a generic error.
		/// </summary>
		private async void ManejoEventoEnviar (object sender, EventArgs args)
		{
			((Button)sender).IsEnabled = false;

			bool elementosValidos = EsValido ();

			if (elementosValidos) {

				try {
					// Only the alternate email is trimmed and lowercased; the other texts are
					// stored as typed.
					String correoAlternativo = (string)this.correoAlt.GetText ();
					if (correoAlternativo != null) {
						personaActual.email2 = correoAlternativo.Trim ().ToLower ();
					}

					personaActual.nombres = (string)this.nombres.GetText ();
					personaActual.apellido1 = (string)this.primerApellido.GetText ();
					personaActual.apellido2 = (string)this.segundoApellido.GetText ();

					TIPOSDOCUMENTO docT = listTIPOSDOCUMENTO.Find (EsTipoDocSeleccionado);
					personaActual.tipoDocumento = docT.TDO_ID.ToString ();

					personaActual.numeroDocumento = (string)this.numDoc.GetText ();

					PAISES pais = listPAISES.Find (EsNacionalidadSeleccionada);
					personaActual.nacionalidad = pais.PAI_ID.ToString ();

					// The date wrapper's GetText is cast straight to DateTime.
					personaActual.fechNacimiento = (DateTime)this.entryFechaNacimiento.GetText ();

					personaActual.genero = this.pickerSexo.SelectedIndex;

					TIPONIVELEDUCATIVO select = null;

					// Education is optional; with nothing selected the person keeps its previous
					// level.
					if (this.pickerEducacion.SelectedIndex >= 0) {
						select = listTIPONIVELEDUCATIVO.Find (EsNivelSeleccionado);
						personaActual.nivelEducativo = (Int32)select.NEDU_ID;
					}

					pais = listPAISES.Find (EsPaisSeleccionado);
					personaActual.pais = pais.PAI_ID.ToString ();

					// A home country without cities leaves no city.
					LUGAR ciudad = pickerCiudad.SelectedIndex >= 0 ? listLUGAR.Find (EsCiudadSeleccionada) : null;
					personaActual.lugar = ciudad?.LUG_ID.ToString ();

					personaActual.direccion = (string)this.direccion.GetText ();
					personaActual.telefono1 = (string)this.telefono.GetText ();
					personaActual.telefono2 = (string)this.telefonoAlt.GetText ();

					personaActual.fax = (string)this.fax.GetText ();

					App.getInstance ().indicadorOn ();
					RespuestaRegUsuario resultado = await HttpClientHelper.modificarUsuario (personaActual);
					App.getInstance ().indicadorOff ();
					if (resultado != null) {

						// Only the code "OK" counts as success; the session and the local Persona
						// row are updated only then.
						if ("OK" == resultado.codigo) {
							Sesion.GetInstance ().persona = this.personaActual;
							PeltevanDatabase database = PeltevanDatabase.getInstance ();
							database.updateTable<Persona> (this.personaActual);
							await DisplayAlert ("Información", "Modificación realizada con éxito", "OK");
							// Returns to the root page of the navigation stack.
							await Navigation.PopToRootAsync ();
						} else {
							await DisplayAlert ("Información", "Se presentó error: COD " + resultado.codigo, "OK");
						}
					} else {
						await DisplayAlert ("Información", "Se presentó un error, intente nuevamente", "OK");
					}

				} catch (Exception) {
					await DisplayAlert ("Información", "Se presentó un error, intente nuevamente", "OK");
				}
			} else {
				await DisplayAlert ("Información", "Por favor revise los campos", "OK");
			}
			((Button)sender).IsEnabled = true;
		}

		/// <summary>
		/// Matches by LUG_CIU; two cities with the same name resolve to the first in listLUGAR,
		/// even from another country.
		/// </summary>
		private bool EsCiudadSeleccionada (LUGAR lugar) =>
			lugar.LUG_CIU == pickerCiudad.Items [pickerCiudad.SelectedIndex];
	}
}
