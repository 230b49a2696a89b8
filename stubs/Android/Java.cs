// Stand-in for the Java.* types that PELTEVAN.Droid calls (Xamarin.Android's Java bindings).
using System;
using System.IO;

namespace Java.Lang
{
	public class Object
	{
	}

	public class OutOfMemoryError : Exception
	{
	}
}

namespace Java.IO
{
	public class ByteArrayOutputStream : Java.Lang.Object
	{
		readonly MemoryStream bytes = new MemoryStream();

		public void Write(byte[] buffer, int offset, int count)
		{
			bytes.Write(buffer, offset, count);
		}

		public byte[] ToByteArray()
		{
			return bytes.ToArray();
		}
	}
}
