/*
 * Wraps one input view (Entry, Editor, Picker, Stepper, DatePicker or TimePicker) in a vertical
 * layout with a hidden error label above and a horizontal row holding the view and an optional "?"
 * help button. The constructor hooks the view's change event to EsValido, so validation reruns and
 * the error label is shown or hidden on each edit. SetText, GetText, UpperCase and EsValido branch
 * on the view's exact runtime type, so a subclass of a supported control matches none of the
 * branches. A Stepper also gets a label that mirrors its value plus a suffix.
 */
using System;

using Xamarin.Forms;

using Newtonsoft.Json;



namespace PELTEVAN
{
    public class EntryHelp : StackLayout
    {
        /// <summary>
        /// Shown above the input row only while MostrarError has set a message; EsconderError
        /// empties and hides it again.
        /// </summary>
        Label error;
        StackLayout horizontal;

        /// <summary>
        /// The wrapped control; every type test in the class runs against this reference.
        /// </summary>
        View dato;
        string patron;
        string mensajeError;
        /// <summary>
        /// Read on each validation, so changing it after construction takes effect on the next
        /// change event.
        /// </summary>
        public bool obligatorio;
        Page padre;
        Label val;
        string sufijo0;
        /// <summary>
        /// Checked inside the Entry TextChanged handler, so it can be set after construction, as
        /// callers do.
        /// </summary>
        public bool upperCase;
        string help1;
        /// <summary>
        /// Null means no length limit; a value is set only through setMaxSize.
        /// </summary>
        int? maxSize;

        public EntryHelp(Page padre, View elemento, bool obligatorio1) : this(padre, elemento, null, null, null, obligatorio1, null)
        {
        
        }

        public EntryHelp(Page padre, View elemento, bool obligatorio1, string sufijo1) : this(padre, elemento, null, null, null, obligatorio1, sufijo1)
        {

        }

        public EntryHelp(Page padre, View elemento, string help, bool obligatorio1) : this(padre, elemento, null, null, help, obligatorio1, null)
        {

        }

        public EntryHelp(Page padre, View elemento, string patron1, string mensajeError1, bool obligatorio1) : this(padre, elemento, patron1, mensajeError1, null, obligatorio1, null)
        {

        }

        /// <summary>
        /// All other constructors forward here with nulls for the arguments they omit, so a null
        /// pattern, help or suffix means that feature is off.
        /// </summary>
        public EntryHelp(Page padre1, View elemento, string patron1, string mensajeError1, string help, bool obligatorio1, string sufijo)
        {
            this.Padding = 0;
            Orientation = StackOrientation.Vertical;
            HorizontalOptions = LayoutOptions.FillAndExpand;

            this.dato = elemento;
            this.patron = patron1;
            this.mensajeError = mensajeError1;
            obligatorio = obligatorio1;
            this.padre = padre1;
            this.help1 = help;
            elemento.VerticalOptions = LayoutOptions.Fill;
            elemento.HorizontalOptions = LayoutOptions.FillAndExpand;
 
            error = new Label { Text = string.Empty, VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.FillAndExpand, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = App.COLOR_NARANJA_PELTEVAN, IsVisible = false};

            horizontal = new StackLayout ();
            horizontal.Padding = 0;
            horizontal.Orientation = StackOrientation.Horizontal;
            horizontal.HorizontalOptions = LayoutOptions.FillAndExpand;
        
            if(dato.GetType() == typeof(Stepper)) {
                Stepper temp = (Stepper) dato;
                // A null suffix becomes empty, so a value of 3 shows as "3 " with a trailing
                // space, and a suffix "kg" gives "3 kg".
                if(sufijo != null) {
                    sufijo0 = sufijo;
                } else {
                    sufijo0 = string.Empty;
                }
                val = new Label { Text = temp.Value.ToString() + " " + sufijo0, FontSize =  Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
                val.TextColor = Color.White;
                horizontal.Children.Add(val);
                // The value label takes the free width and the Stepper is pushed to the right end
                // of the row.
                elemento.HorizontalOptions = LayoutOptions.End;
            }
            horizontal.Children.Add(elemento);
            
            if(help != null) {
                // The button is created only when help text is given at construction; its command
                // reads the help1 field when tapped, so a later setHelp changes the text shown but
                // cannot add a button.
                horizontal.Children.Add(new Button() { Text = "?", TextColor = Color.White, BackgroundColor = App.COLOR_NARANJA_PELTEVAN,Command = new Command(() => {
                        padre.DisplayAlert("Información", help1, "OK");
                    }), HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Start
                });
            }

            this.Children.Add(error);
            this.Children.Add(horizontal);

            if(dato.GetType() == typeof(Entry)) {
                Entry entry = (Entry) dato;
                // Uppercasing runs before EsValido, so the pattern and length checks see the
                // uppercased text.
                entry.TextChanged += (object sender, TextChangedEventArgs e) => {
                    if(upperCase) {
                        UpperCase();
                    }
                EsValido();
                };
            } else if(dato.GetType() == typeof(Picker)) {
                Picker entry = (Picker) dato;
                entry.SelectedIndexChanged += (object sender, EventArgs e) => {
                    EsValido();
                };
            } else if(dato.GetType() == typeof(Editor)) {
                Editor entry = (Editor) dato;
                entry.TextChanged += (object sender, TextChangedEventArgs e) => {
                    EsValido();
                };
            } else if(dato.GetType() == typeof(TimePicker)) {
                TimePicker entry = (TimePicker) dato;
            } else if(dato.GetType() == typeof(Stepper)) {
                Stepper temp = (Stepper) dato;
                // Refreshes the value label with the same "value suffix" format used at
                // construction before validating.
                temp.ValueChanged += (object sender, ValueChangedEventArgs e) => {
                    
                    val.Text = temp.Value.ToString() + " " + sufijo0;
                    EsValido();
                };
            }
        }

        public void setMaxSize (int maxLetras) {
            maxSize = maxLetras;
        }

        public void MostrarError (string mensaje) {
            error.Text = mensaje;
            error.IsVisible = true;
        }

        public void EsconderError () {
            error.Text = string.Empty;
            error.IsVisible = false;
        }

        public void setHelp (string help) {
            this.help1 = help;
        }

        /// <summary>
        /// Returns false only for a Picker whose value is null, empty or not among its items; in
        /// the empty and null cases the current selection is left unchanged. Entry and Editor need
        /// a string and DatePicker a DateTime, or the cast throws; other control types are ignored
        /// and true is returned.
        /// </summary>
        public bool SetText (object valor) {
            if(dato.GetType() == typeof(Entry)) {
                Entry entry = (Entry) this.dato;
                entry.Text = (string) valor;
            } else if(dato.GetType() == typeof(Editor)) {
                Editor entry = (Editor) this.dato;
                entry.Text = (string) valor;
            } else if(dato.GetType() == typeof(Picker)) {
                if (valor != null && (string.Empty+valor).Length>0) {
                    Picker entry = (Picker)dato;
                    // Picker items are matched by their text, so a non-string value is converted
                    // with string concatenation before the lookup.
                    entry.SelectedIndex = entry.Items.IndexOf(string.Empty+valor);
                    return entry.SelectedIndex >= 0;
                }
                return false;
            } else if(dato.GetType() == typeof(DatePicker)) {
                DatePicker entry = (DatePicker) this.dato;
                entry.Date = (DateTime) valor;
            }
            return true;
        } 

        /// <summary>
        /// Clears the value through SetText, using the current date for a DatePicker; for a Picker
        /// the empty string leaves the selection as it was, and a Stepper is left untouched.
        /// </summary>
        public void Reiniciar () {
            if(dato.GetType() == typeof(DatePicker)) {
                SetText(DateTime.Now);
            } else {
                SetText (string.Empty);
            }
            EsconderError();
        }

        /// <summary>
        /// Entry and Editor never return null here; a Picker with nothing selected, a TimePicker or
        /// any other control type falls through to null.
        /// </summary>
        public object GetText () {
            
            if(dato.GetType() == typeof(Entry)) {
                Entry entry = (Entry) this.dato;
                if(entry.Text == null) {
                    return string.Empty;
                }
                return entry.Text;
            } else if(dato.GetType() == typeof(Picker)) {
                Picker entry = (Picker)dato;
                if(entry.SelectedIndex >= 0)
                    return entry.Items[entry.SelectedIndex];
            } else if(dato.GetType() == typeof(Editor)) {
                Editor entry = (Editor) this.dato;
                if(entry.Text == null) {
                    return string.Empty;
                }
                return entry.Text;
            } else if(dato.GetType() == typeof(DatePicker)) {
                DatePicker entry = (DatePicker) this.dato;
                return entry.Date;
            } else if(dato.GetType() == typeof(Stepper)) {
                Stepper entry = (Stepper) dato;
                // The Stepper value comes back as its string form, not as a number.
                return entry.Value.ToString();
            }
            return null;
        }

        /// <summary>
        /// Uppercases every character, e.g. "oil on canvas" becomes "OIL ON CANVAS".
        /// </summary>
        public void UpperCase () {
            if(dato.GetType() == typeof(Entry)) {
                Entry entry = (Entry) this.dato;
                if(entry.Text != null && entry.Text.Length > 0) {
                    char[] arr = entry.Text.ToCharArray();

                    for(int i = 0; i < arr.Length; i ++) {
                        arr[i] = Char.ToUpper(arr[i]);
                    }
                    entry.Text = new string(arr);
                }
            } else if(dato.GetType() == typeof(Editor)) {
                Editor entry = (Editor) dato;
                if(entry.Text != null && entry.Text.Length > 0) {
                    char[] arr = entry.Text.ToCharArray();

                    for(int i = 0; i < arr.Length; i ++) {
                        arr[i] = Char.ToUpper(arr[i]);
                    }
                    entry.Text = new string(arr);
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order: length limit, then required-but-blank, then the pattern,
        /// and the first failure shows its message and returns false. When there is neither a
        /// pattern nor a required flag the method returns true at once, so maxSize is not checked
        /// in that case.
        /// </summary>
        public bool EsValido() {
            string cadena = string.Empty;

            if(patron == null && !obligatorio) {
                EsconderError();
                return true;
            }
            string mensajerr = mensajeError;
            if(mensajerr == null) {
                mensajerr = "Por favor corregir este campo";
            }

            if(dato.GetType() == typeof(Entry) || dato.GetType() == typeof(Editor)) {
                if(dato.GetType() == typeof(Entry)) {
                    Entry entry = (Entry) this.dato;
                    if(entry.Text == null) {
                        cadena = string.Empty;
                    } else {
                        cadena = entry.Text;
                    }
                } else {
                    Editor entry = (Editor) this.dato;
                    if(entry.Text == null) {
                        cadena = string.Empty;
                    } else {
                        cadena = entry.Text;
                    }
                }
                // The lifted int? comparison only runs after the null test; with maxSize 100 and
                // 105 characters the message is "Tamaño máximo: 100, actual: 105".
                if(maxSize != null && cadena.Length > maxSize) {
                    MostrarError("Tamaño máximo: " + maxSize + ", actual: " + cadena.Length);
                    return false;
                }
                // Whitespace-only text counts as empty, and the pattern is never tested against
                // blank text, so an optional blank field passes.
                if(cadena.Trim().Length == 0) {
                    if(obligatorio) {
                        MostrarError("Este campo es requerido");
                        return false;
                    }
                } else if (patron != null && !System.Text.RegularExpressions.Regex.IsMatch(cadena, patron, System.Text.RegularExpressions.RegexOptions.IgnoreCase)) {
                    MostrarError(mensajerr);
                    return false;
                } 
            } else if(dato.GetType() == typeof(Picker)) {
                Picker entry = (Picker)dato;
                // For a Picker, required means an item is selected; other control types pass
                // straight to the success path.
                if(obligatorio && entry.SelectedIndex < 0) {
                        MostrarError("Este campo es requerido");
                    return false;
                }
            }
            EsconderError();
            return true;
        }
    }
}
