/*
 * Hosts the Forms app full screen and turns file-picker results into an Archivo stored in
 * App.actual. The picked item's size and display name are queried first. Items larger than
 * App.maxFileSize are refused; otherwise the content is copied into a byte array.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Xamarin.Forms;
using System.IO;
using Android.Provider;
using Android.Net;
using Android.Database;
using Java.IO;



namespace PELTEVAN.Droid
{
	[Activity (Label = "PELTEVAN", Icon = "@drawable/icon", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsApplicationActivity
	{
		public MainActivity(){}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			Xamarin.Forms.Forms.Init (this, bundle);
			LoadApplication (new App ());
			this.Window.AddFlags (WindowManagerFlags.Fullscreen);
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			Archivo archivo = new Archivo();
			// The error code stays 1 on a canceled pick or on any swallowed exception; 2 means too
			// large, 1000 means out of memory, and 0 means success.
			archivo.error = 1;
			try{
				base.OnActivityResult(requestCode, resultCode, data);
				if (resultCode == Result.Ok)
				{
					//Verificar el tamaño del archivo
					var uri = data.Data;
					// The projection order makes column 0 the size and column 1 the display name.
					ICursor cursor = ContentResolver.Query(uri, new string[]{OpenableColumns.Size, OpenableColumns.DisplayName}, null, null, null);
					cursor.MoveToFirst ();
					long size = cursor.GetLong (0);
					String displayName = cursor.GetString (1);
					cursor.Close ();
					if (size > App.maxFileSize) {
						archivo.error = 2;
					} else {
						//Cargar el archivo a memoria
						Stream source = ContentResolver.OpenInputStream (uri);
						ByteArrayOutputStream baos = new ByteArrayOutputStream ();
						try {
							byte[] buf = new byte[1024];
							int len = 0;
							// Reads 1024-byte chunks until Read returns 0 at the end of the
							// stream.
							while ((len = source.Read (buf, 0, buf.Length)) > 0) {
								baos.Write (buf, 0, len);
							}
							byte[] bytes = baos.ToByteArray ();
							archivo.tamanio = size;
							archivo.nombre = displayName;
							archivo.datos = bytes;
							archivo.error = 0;
						} catch (Java.Lang.OutOfMemoryError e) {
							archivo.error = 1000;
						}catch(Exception){
						} finally {
							source.Close ();
						}
					}
				}
				
			}catch(Exception){
			}
			// Assigned on every path, so a failed or canceled pick replaces any earlier result.
			App.actual = archivo;
		}

	}

}
