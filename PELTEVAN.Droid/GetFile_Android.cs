/*
 * Opens the system chooser for content of the given MIME type from the current Forms activity,
 * using request code 1. The chosen item comes back through that activity's OnActivityResult.
 */
using System;
using Xamarin.Forms;
using Android.Content;

[assembly: Dependency(typeof(PELTEVAN.Droid.GetFile_Android))]

namespace PELTEVAN.Droid
{
	public class GetFile_Android : Java.Lang.Object, IGetFile
	{

		public GetFile_Android()
		{
		}

		public void openFilePicker(String tipo)
		{
			var context = Forms.Context;
			Intent intent = new Intent();
			intent.SetType(tipo);
			intent.SetAction(Intent.ActionGetContent);
			((Android.App.Activity)context).StartActivityForResult(Intent.CreateChooser(intent, "Seleccionar archivo"), 1);
		}

	}

}
