#pragma warning disable 1591

namespace PELTEVAN.Droid
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		public static void UpdateIdValues()
		{
			global::SQLite.Net.Platform.XamarinAndroid.Resource.String.ApplicationName = global::PELTEVAN.Droid.Resource.String.ApplicationName;
			global::SQLite.Net.Platform.XamarinAndroid.Resource.String.Hello = global::PELTEVAN.Droid.Resource.String.Hello;
			global::Xamarin.Forms.Platform.Resource.String.ApplicationName = global::PELTEVAN.Droid.Resource.String.ApplicationName;
			global::Xamarin.Forms.Platform.Resource.String.Hello = global::PELTEVAN.Droid.Resource.String.Hello;
		}
		
		public partial class Attribute
		{
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7f020000
			public const int aprobado = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int cara = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int devuelto = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int entramite = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int icon = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int menu = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int persona = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int Profile = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int rechazada = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int Settings = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int sinenviar = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int tilable = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int tilable_1_4 = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int tilable_5_1 = 2130837517;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public partial class String
		{
			
			// aapt resource value: 0x7f030001
			public const int ApplicationName = 2130903041;
			
			// aapt resource value: 0x7f030000
			public const int Hello = 2130903040;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
	}
}
#pragma warning restore 1591
