// Stand-in for Android: the Android.* types that PELTEVAN.Droid calls, doing their work in plain
// .NET. One main thread runs the activity's lifecycle and the app's UI work, as Android's does.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Android.OS
{
	public class Bundle
	{
	}
}

namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		static bool updated;

		// Copies the ids of the app's generated Resource class into its libraries' ones, once.
		public static void UpdateIdValues()
		{
			if (updated)
				return;
			updated = true;
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
				foreach (var type in assembly.GetExportedTypes().Where(t => t.Name == "Resource" && t.GetCustomAttributes(typeof(System.CodeDom.Compiler.GeneratedCodeAttribute), false).Length > 0))
					type.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static)?.Invoke(null, null);
		}
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Orientation = 0x80,
		ScreenSize = 0x400
	}
}

namespace Android.Views
{
	[Flags]
	public enum WindowManagerFlags
	{
		Fullscreen = 0x400
	}

	public class Window
	{
		public WindowManagerFlags Attributes { get; private set; }

		public void AddFlags(WindowManagerFlags flags)
		{
			// Here the flags are only recorded; on Android they change the window.
			Attributes |= flags;
		}
	}
}

namespace Android.Net
{
	public class Uri
	{
		public string Path { get; private set; }

		public static Uri FromFile(string path)
		{
			return new Uri { Path = System.IO.Path.GetFullPath(path) };
		}

		public override string ToString()
		{
			return "file://" + Path;
		}
	}
}

namespace Android.Provider
{
	public static class OpenableColumns
	{
		public const string DisplayName = "_display_name";
		public const string Size = "_size";
	}
}

namespace Android.Database
{
	public interface ICursor
	{
		bool MoveToFirst();
		long GetLong(int column);
		string GetString(int column);
		void Close();
	}
}

namespace Android.Content
{
	public class Context : Java.Lang.Object
	{
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionChooser = "android.intent.action.CHOOSER";

		public string Action { get; private set; }
		public string Type { get; private set; }
		public Android.Net.Uri Data { get; set; }
		public Intent Target { get; private set; }

		public Intent SetType(string type)
		{
			Type = type;
			return this;
		}

		public Intent SetAction(string action)
		{
			Action = action;
			return this;
		}

		public static Intent CreateChooser(Intent target, string title)
		{
			// The title is dropped here, whereas Android's CreateChooser puts it in the intent as
			// its title extra.
			return new Intent { Action = ActionChooser, Target = target };
		}
	}

	public class ContentResolver
	{
		// One row with the asked columns of the local file that the Uri names.
		public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			var file = new FileInfo(uri.Path);
			// Unlike Android's resolver, which asks the Uri's content provider, this reads the
			// file at the Uri's path directly and ignores selection, its arguments and sort order;
			// every column other than _size gets the file name.
			return new Cursor(projection.Select(column => column == Android.Provider.OpenableColumns.Size ? (object)file.Length : file.Name).ToArray());
		}

		public Stream OpenInputStream(Android.Net.Uri uri)
		{
			return File.OpenRead(uri.Path);
		}

		class Cursor : Android.Database.ICursor
		{
			readonly object[] row;
			bool onRow;

			public Cursor(object[] row)
			{
				this.row = row;
			}

			public bool MoveToFirst()
			{
				return onRow = true;
			}

			public long GetLong(int column)
			{
				return Convert.ToInt64(Value(column));
			}

			public string GetString(int column)
			{
				return Convert.ToString(Value(column));
			}

			public void Close()
			{
				onRow = false;
			}

			object Value(int column)
			{
				if (!onRow)
					throw new InvalidOperationException("The cursor is not on a row");
				return row[column];
			}
		}
	}
}

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public bool MainLauncher { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
	}

	public class Activity : Android.Content.Context
	{
		/// <summary>
		/// The device's file chooser: it gets the MIME type asked for and gives the path of the
		/// local file picked, or null when the person cancels.
		/// </summary>
		public static Func<string, string> FileChooser = type => null;

		public Android.Views.Window Window { get; } = new Android.Views.Window();
		public Android.Content.ContentResolver ContentResolver { get; } = new Android.Content.ContentResolver();

		protected internal virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
		protected internal virtual void OnStart() { }
		protected internal virtual void OnResume() { }
		protected internal virtual void OnPause() { }
		protected internal virtual void OnStop() { }
		protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data) { }

		/// <summary>
		/// Empty here, whereas Android's default finishes the activity, so a back key the app does
		/// not handle changes nothing.
		/// </summary>
		public virtual void OnBackPressed() { }

		// As Android does around a chooser: this activity pauses while the chooser is shown, gets
		// the outcome, and resumes.
		public void StartActivityForResult(Android.Content.Intent intent, int requestCode)
		{
			Instrumentation.Post(() =>
			{
				OnPause();
				string path = FileChooser((intent.Target ?? intent).Type);
				if (path == null)
				{
					OnActivityResult(requestCode, Result.Canceled, null);
				}
				else
				{
					OnActivityResult(requestCode, Result.Ok, new Android.Content.Intent { Data = Android.Net.Uri.FromFile(path) });
				}
				OnResume();
			});
		}
	}

	/// <summary>
	/// The host's way into an activity, and the main thread that runs it.
	/// </summary>
	public static class Instrumentation
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static readonly Thread mainThread;

		static Instrumentation()
		{
			// Android gives each app its own files folder, the one that Personal names there.
			Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
			mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
			mainThread.Start();
		}

		public static bool IsMainThread
		{
			get { return Thread.CurrentThread == mainThread; }
		}

		static void Loop()
		{
			SynchronizationContext.SetSynchronizationContext(new MainContext());
			foreach (var action in queue.GetConsumingEnumerable())
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					// A failing action is only written to standard error and the loop goes on,
					// whereas on Android an uncaught exception on the main thread ends the app.
					Console.Error.WriteLine(e);
				}
			}
		}

		public static void Post(Action action)
		{
			queue.Add(action);
		}

		public static void RunOnMainSync(Action action)
		{
			if (IsMainThread)
			{
				action();
				return;
			}
			var done = new TaskCompletionSource<bool>();
			Post(() =>
			{
				try
				{
					action();
					done.SetResult(true);
				}
				catch (Exception e)
				{
					done.SetException(e);
				}
			});
			done.Task.GetAwaiter().GetResult();
		}

		public static void CallActivityOnCreate(Activity activity, Android.OS.Bundle bundle)
		{
			RunOnMainSync(() => activity.OnCreate(bundle));
		}

		public static void CallActivityOnStart(Activity activity)
		{
			RunOnMainSync(activity.OnStart);
		}

		public static void CallActivityOnResume(Activity activity)
		{
			RunOnMainSync(activity.OnResume);
		}

		public static void CallActivityOnPause(Activity activity)
		{
			RunOnMainSync(activity.OnPause);
		}

		public static void CallActivityOnStop(Activity activity)
		{
			RunOnMainSync(activity.OnStop);
		}

		public static void CallActivityOnActivityResult(Activity activity, int requestCode, Result resultCode, Android.Content.Intent data)
		{
			RunOnMainSync(() => activity.OnActivityResult(requestCode, resultCode, data));
		}

		public static void SendKeyBackPressed(Activity activity)
		{
			RunOnMainSync(activity.OnBackPressed);
		}

		class MainContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state)
			{
				queue.Add(() => d(state));
			}

			public override void Send(SendOrPostCallback d, object state)
			{
				RunOnMainSync(() => d(state));
			}

			public override SynchronizationContext CreateCopy()
			{
				return this;
			}
		}
	}
}

namespace SQLite.Net.Platform.XamarinAndroid
{
	public partial class Resource
	{
		public partial class String
		{
			public static int ApplicationName;
			public static int Hello;
		}
	}
}

namespace Xamarin.Forms.Platform
{
	public partial class Resource
	{
		public partial class String
		{
			public static int ApplicationName;
			public static int Hello;
		}
	}
}
