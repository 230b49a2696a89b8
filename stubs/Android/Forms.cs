// Stand-in for the Xamarin.Forms Android platform (Forms.Init, Forms.Context and
// FormsApplicationActivity): it gives the Forms core its platform services and plays the screen,
// printing each page shown and each dialog, which stays open until a button answers it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	public static class Forms
	{
		/// <summary>An alert or action sheet open on the screen.</summary>
		public class Dialog
		{
			public string Title { get; internal set; }
			public string Message { get; internal set; }
			public IList<string> Buttons { get; internal set; }
			internal Action<string> answer;
		}

		static readonly List<Dialog> dialogs = new List<Dialog>();
		static readonly List<Uri> openedUris = new List<Uri>();
		static bool initialized;

		public static Android.Content.Context Context { get; private set; }

		/// <summary>The open dialogs, the newest last.</summary>
		public static IList<Dialog> Dialogs
		{
			get { lock (dialogs) return dialogs.ToList(); }
		}

		/// <summary>What the phone's browser has received.</summary>
		public static IList<Uri> OpenedUris
		{
			get { lock (openedUris) return openedUris.ToList(); }
		}

		public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
		{
			Context = activity;
			if (initialized)
				return;
			initialized = true;
			Device.PlatformServices = new AndroidPlatformServices();
			Device.Info = new AndroidDeviceInfo();
			DependencyService.Register<ISystemResourcesProvider, SystemResources>();

			MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Forms), "Xamarin.SendAlert", (sender, alert) =>
			{
				var buttons = new[] { alert.Accept, alert.Cancel }.Where(b => b != null).ToList();
				Open(alert.Title, alert.Message, buttons, button => alert.SetResult(button == alert.Accept));
			});
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Forms), "Xamarin.ShowActionSheet", (sender, sheet) =>
			{
				var buttons = new[] { sheet.Destruction }.Concat(sheet.Buttons ?? new string[0]).Concat(new[] { sheet.Cancel }).Where(b => b != null).ToList();
				Open(sheet.Title, null, buttons, sheet.SetResult);
			});
		}

		static void Open(string title, string message, IList<string> buttons, Action<string> answer)
		{
			Console.WriteLine("[dialog] " + title + (message == null ? "" : ": " + message) + " [" + string.Join(" | ", buttons) + "]");
			lock (dialogs)
				dialogs.Add(new Dialog { Title = title, Message = message, Buttons = buttons, answer = answer });
		}

		/// <summary>The person taps the button with this text on the newest open dialog.</summary>
		public static void Answer(string button)
		{
			Dialog dialog;
			lock (dialogs)
			{
				dialog = dialogs.LastOrDefault();
				if (dialog == null || !dialog.Buttons.Contains(button))
					throw new InvalidOperationException("No open dialog has the button " + button);
				dialogs.Remove(dialog);
			}
			Console.WriteLine("[tap] " + button);
			Instrumentation.RunOnMainSync(() => dialog.answer(button));
		}

		class SystemResources : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources()
			{
				return new ResourceDictionary();
			}
		}

		class AndroidDeviceInfo : DeviceInfo
		{
			/// <summary>
			/// Fixed values for a 1080 by 1920 screen at factor 3 (360 by 640 scaled), where
			/// Android's platform reads them from the device's display.
			/// </summary>
			public override Size PixelScreenSize
			{
				get { return new Size(1080, 1920); }
			}

			public override Size ScaledScreenSize
			{
				get { return new Size(360, 640); }
			}

			public override double ScalingFactor
			{
				get { return 3; }
			}
		}

		class AndroidTicker : Ticker
		{
			Timer timer;

			protected override void EnableTimer()
			{
				timer = new Timer(_ => Instrumentation.Post(() => SendSignals()), null, 16, 16);
			}

			protected override void DisableTimer()
			{
				timer?.Dispose();
				timer = null;
			}
		}

		class AndroidPlatformServices : IPlatformServices
		{
			public bool IsInvokeRequired
			{
				get { return !Instrumentation.IsMainThread; }
			}

			public OSAppTheme RequestedTheme
			{
				// Always Light here; Android's platform follows the system's night mode.
				get { return OSAppTheme.Light; }
			}

			public string RuntimePlatform
			{
				get { return Device.Android; }
			}

			public void BeginInvokeOnMainThread(Action action)
			{
				Instrumentation.Post(action);
			}

			public Ticker CreateTicker()
			{
				return new AndroidTicker();
			}

			public Assembly[] GetAssemblies()
			{
				return AppDomain.CurrentDomain.GetAssemblies();
			}

			public string GetHash(string input)
			{
				return GetMD5Hash(input);
			}

			public string GetMD5Hash(string input)
			{
				return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
			}

			// Android's font sizes for the named sizes, in scaled pixels.
			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
			{
				switch (size)
				{
					case NamedSize.Micro: return 10;
					case NamedSize.Small: return 14;
					case NamedSize.Medium: return 17;
					case NamedSize.Large: return 22;
					default: return 14;
				}
			}

			public Color GetNamedColor(string name)
			{
				return Color.Default;
			}

			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
			{
				return new System.Net.Http.HttpClient().GetStreamAsync(uri, cancellationToken);
			}

			public IIsolatedStorageFile GetUserStoreForApplication()
			{
				// Throws here, whereas Android's platform gives the app's isolated storage.
				throw new NotSupportedException();
			}

			public void OpenUriAction(Uri uri)
			{
				// Nothing opens: the Uri is printed and kept for OpenedUris, where Android's
				// platform starts an activity to view it.
				Console.WriteLine("[browser] " + uri);
				lock (openedUris)
					openedUris.Add(uri);
			}

			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				Timer timer = null;
				timer = new Timer(_ => Instrumentation.Post(() =>
				{
					if (!callback())
						timer.Dispose();
				}), null, interval, interval);
			}

			public void QuitApplication()
			{
			}

			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
			{
				// An empty request here, whereas Android's platform measures the view's native
				// renderer; layouts that depend on native sizes get zero.
				return new SizeRequest();
			}
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{
	/// <summary>
	/// Shows the application's MainPage as Android's renderer does: page appearing and
	/// disappearing, HTML web views loading, the app's lifecycle and the back key.
	/// </summary>
	public class FormsApplicationActivity : global::Android.App.Activity
	{
		// Android's WebView renderer loads HTML with this base URL when the source gives none.
		const string AssetBaseUrl = "file:///android_asset/";

		Application application;
		NavigationPage navigation;
		readonly HashSet<WebView> loadedWebViews = new HashSet<WebView>();

		/// <summary>The page on the screen.</summary>
		public Page ShownPage { get; private set; }

		protected void LoadApplication(Application application)
		{
			this.application = application;
			navigation = application.MainPage as NavigationPage;
			if (navigation != null)
			{
				navigation.Pushed += (sender, e) => Show(navigation.CurrentPage);
				navigation.Popped += (sender, e) => Show(navigation.CurrentPage);
				navigation.PoppedToRoot += (sender, e) => Show(navigation.CurrentPage);
			}
		}

		void Show(Page page)
		{
			if (ShownPage == page)
				return;
			Hide();
			ShownPage = page;
			page.IsPlatformEnabled = true;
			page.PropertyChanged += PrintTitle;
			page.SendAppearing();
			Console.WriteLine("[page] " + page.Title);
			LoadWebViews(page);
		}

		// Each web view on the page gets its renderer once, which loads its HTML as Android's
		// WebView does: the page starts, then finishes, each on the main thread's next turn.
		void LoadWebViews(Element element)
		{
			foreach (var child in ((IElementController)element).LogicalChildren.ToList())
				LoadWebViews(child);
			var webView = element as WebView;
			var source = webView?.Source as HtmlWebViewSource;
			if (source == null || !loadedWebViews.Add(webView))
				return;
			string url = source.BaseUrl ?? AssetBaseUrl;
			global::Android.App.Instrumentation.Post(() =>
			{
				var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
				((IWebViewController)webView).SendNavigating(navigating);
				if (navigating.Cancel)
					return;
				string text = WebUtility.HtmlDecode(Regex.Replace(source.Html ?? "", "<[^>]*>", " "));
				Console.WriteLine("[web] " + Regex.Replace(text, @"\s+", " ").Trim());
				((IWebViewController)webView).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Success));
			});
		}

		// The page on the screen leaves it.
		void Hide()
		{
			if (ShownPage == null)
				return;
			ShownPage.PropertyChanged -= PrintTitle;
			ShownPage.SendDisappearing();
			ShownPage = null;
		}

		void PrintTitle(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == Page.TitleProperty.PropertyName)
				Console.WriteLine("[page] " + ((Page)sender).Title);
		}

		protected internal override void OnStart()
		{
			base.OnStart();
			application.SendStart();
		}

		protected internal override void OnResume()
		{
			base.OnResume();
			application.MainPage.IsPlatformEnabled = true;
			Show(navigation != null ? navigation.CurrentPage : application.MainPage);
			application.MainPage.SendAppearing();
			application.SendResume();
		}

		protected internal override void OnPause()
		{
			application.SendSleep();
			base.OnPause();
		}

		protected internal override void OnStop()
		{
			Hide();
			application.MainPage.SendDisappearing();
			base.OnStop();
		}

		public override void OnBackPressed()
		{
			if (!application.MainPage.SendBackButtonPressed())
				base.OnBackPressed();
		}
	}
}
