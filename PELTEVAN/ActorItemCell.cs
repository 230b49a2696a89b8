/*
 * Builds a list cell for one actor with three bound text fields stacked beside a delete button.
 * The button asks the current RegistroAudiovisual page to remove this cell. EsValido combines the
 * three fields' own checks into one result.
 */
using System;
using Xamarin.Forms;

namespace PELTEVAN
{
    public class ActorItemCell : ViewCell
    {
        private Button botonEliminar;
        private EntryHelp editNombres;
        private EntryHelp editApellido1;
        private EntryHelp editApellido2;

        public ActorItemCell()
        {
            botonEliminar = new Button
            {
                Text = "X",
                TextColor = Color.White,
                BackgroundColor = Color.FromHex("46AE4F"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            // Removes the actor from the latest RegistroAudiovisual page, the one whose list
            // shows this cell.
            botonEliminar.Clicked += (object sender, EventArgs e) =>
            {
                // Passes the cell itself, not its data item, so the page must find the entry by
                // this cell reference.
                RegistroAudiovisual.GetCurrentInstance().removeActor(this);
            };

            Entry editTemp = new Entry { Placeholder = "* Nombres" };
            // The binding path is resolved by name against the BindingContext the Entry inherits
            // from the cell, so it must match a property of the bound item exactly.
            editTemp.SetBinding(Entry.TextProperty, "nombres");
            // The one editTemp variable is reused for all three fields; each Entry is handed to
            // its own EntryHelp before the variable is replaced.
            editNombres = new EntryHelp(null, editTemp, false);
            editNombres.upperCase = true;

            editTemp = new Entry { Placeholder = "* 1er apellido" };
            editTemp.SetBinding(Entry.TextProperty, "apellido1");
            editApellido1 = new EntryHelp(null, editTemp, false);
            editApellido1.upperCase = true;

            editTemp = new Entry { Placeholder = "2do apellido" };
            editTemp.SetBinding(Entry.TextProperty, "apellido2");
            editApellido2 = new EntryHelp(null, editTemp, false);
            editApellido2.upperCase = true;

            StackLayout nombreRow = new StackLayout
            {
                Padding = 5,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                Children = 
                {
                    editNombres,
                    editApellido1,
                    editApellido2
                }
            };

            // The star column takes whatever width the auto column, sized to the button, leaves
            // over.
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            // Arguments are left, right, top, bottom: the fields span column 0 and the button
            // column 1, both in row 0.
            grid.Children.Add(nombreRow, 0, 1, 0, 1);
            grid.Children.Add(botonEliminar, 1, 2, 0, 1);

            // Hide all error labels
            editNombres.EsconderError();
            editApellido1.EsconderError();
            editApellido2.EsconderError();

            // Assigned last, after every child is built and its error label hidden.
            View = grid;
        }

        public bool EsValido()
        {
            // Each check runs even after an earlier one fails, so every field's EsValido is
            // called; the result is true only when the count stays at zero.
            int errores = 0;

            if (!editNombres.EsValido())
            {
                errores++;
            }

            if (!editApellido1.EsValido())
            {
                errores++;
            }

            if (!editApellido2.EsValido())
            {
                errores++;
            }

            return (errores == 0);
        }
    }
}
