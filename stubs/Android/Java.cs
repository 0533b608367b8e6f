// Stand-in for the Java interop layer of the Xamarin.Android bindings (Java.Lang.Object, Java.Interop.Export,
// Android.Runtime), for Android.Util and Android.OS.Bundle, and for the namespaces the app imports without using
// a type of them (each holds one internal anchor type, so that its `using` compiles).
using System;

namespace Java.Lang
{
	/// <summary>Base of the bound Java types. A string converts to it and back, as the binding does.</summary>
	public class Object : Android.Runtime.IJavaObject
	{
		public static implicit operator Object(string value)
		{
			return value == null ? null : new JavaString(value);
		}

		public static explicit operator string(Object value)
		{
			return value?.ToString();
		}
	}

	internal sealed class JavaString : Object
	{
		readonly string value;
		internal JavaString(string value) { this.value = value; }
		public override string ToString() { return value; }
	}

	public class RuntimeException : System.Exception
	{
		public RuntimeException(string message) : base(message) { }
	}
}

namespace Java.Lang.Reflect { internal static class NamespaceAnchor { } }
namespace Java.Text { internal static class NamespaceAnchor { } }
namespace Java.Util { internal static class NamespaceAnchor { } }
namespace Android.Animation { internal static class NamespaceAnchor { } }
namespace Android.Database { internal static class NamespaceAnchor { } }
namespace Android.Net.Wifi { internal static class NamespaceAnchor { } }
namespace Android.Provider { internal static class NamespaceAnchor { } }
namespace Android.Telephony { internal static class NamespaceAnchor { } }
namespace Android.Text { internal static class NamespaceAnchor { } }
namespace Android.Text.Method { internal static class NamespaceAnchor { } }
namespace Android.Gms.Common { internal static class NamespaceAnchor { } }

namespace Java.Interop
{
	/// <summary>Exports a method to Java under a name; the inflater binds android:onClick through it.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute(string name) { Name = name; }
		public string Name { get; }
	}
}

namespace Android.Runtime
{
	public interface IJavaObject { }

	public static class Extensions
	{
		public static T JavaCast<T>(this IJavaObject instance)
		{
			return (T)(object)instance;
		}
	}

	/// <summary>Names the app's generated Resource class; the stand-in finds the app's resources through it.</summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ResourceDesignerAttribute : Attribute
	{
		public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
		public string FullName { get; }
		public bool IsApplication { get; set; }
	}
}

namespace Android.Util
{
	/// <summary>Logcat: standard error.</summary>
	public static class Log
	{
		public static int Debug(string tag, string msg)
		{
			Console.Error.WriteLine(tag + ": " + msg);
			return 0;
		}
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; }
	}

	/// <summary>The attributes of a view's layout element, handed to a custom view's constructor.</summary>
	public interface IAttributeSet { }
}

namespace Android.OS
{
	public class Bundle : Java.Lang.Object { }

	public interface IBinder { }
}
