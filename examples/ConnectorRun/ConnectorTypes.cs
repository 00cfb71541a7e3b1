using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;

/// <summary>What ConnectorRun and FixServerRun do alike: find a connector's classes and set its settings from text.</summary>
internal static class ConnectorTypes
{
	/// <summary>Concrete connector-settings (or connector) classes in the dlls beside the program, as the platform's loader scans them.</summary>
	internal static IEnumerable<Type> Find<T>()
	{
		foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
		{
			Type[] types;
			try
			{
				types = Assembly.LoadFrom(file).GetTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				types = ex.Types.Where(t => t != null).ToArray();
			}
			catch (BadImageFormatException)
			{
				continue;
			}

			foreach (var type in types.Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract))
				yield return type;
		}
	}

	/// <summary>Sets one settings property from its text, as the settings grid would.</summary>
	internal static void SetProperty(object settings, string name, string text)
	{
		var property = settings.GetType().GetProperty(name) ?? throw new ArgumentException($"No setting {name}");
		object value;
		if (property.PropertyType == typeof(SecureString))
		{
			var secure = new SecureString();
			foreach (var c in text)
				secure.AppendChar(c);
			value = secure;
		}
		else if (property.PropertyType == typeof(System.Net.EndPoint))
		{
			// "host:port", as the settings' server editor gives an address
			value = Utils.Common.Network.NetworkExtensions.ToEndPoint(text);
		}
		else
		{
			value = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(text);
		}

		property.SetValue(settings, value);
	}
}
