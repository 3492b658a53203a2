/*
 * Turns BinaryFormatter bytes back into an object of type T, returning default(T) instead of
 * throwing when anything fails. The custom binder resolves each type name found in the stream,
 * even when its assembly version differs from the running one. Any type outside a small allow list
 * is rejected with a SerializationException, which SafeDeserialization turns into the default
 * result.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

public static class Deserializer
{
	public static T SafeDeserialization<T> (Byte[] data)
	{
		var result = default (T);
		try
		{
			using (MemoryStream memStream = new MemoryStream ())
			{
				memStream.Write (data, 0, data.Length);
				// The stream must be rewound after writing, or Deserialize would start reading at
				// its end.
				memStream.Seek (0, SeekOrigin.Begin);

				var binaryFormatter = new BinaryFormatter { 
					AssemblyFormat = FormatterAssemblyStyle.Simple, 
					Binder = new AllowAllAssemblyVersionsDeserializationBinder () 
				};
				result = (T)binaryFormatter.Deserialize (memStream);
			}
		} catch
		{
		}

		return result;
	}
}

public sealed class AllowAllAssemblyVersionsDeserializationBinder : SerializationBinder
{
	public override Type BindToType (String assemblyName, String typeName)
	{
		var returnType = Type.GetType (typeName);
		if (returnType == null)
		{
			returnType = Type.GetType (string.Format ("{0}, {1}", typeName, assemblyName));
		}
		if (returnType == null)
		{
			// As a last resort, the name is looked up in the running assembly, so data written by
			// a different build of it still binds.
			var executingAssemblyName = Assembly.GetExecutingAssembly ().FullName;
			returnType = Type.GetType (string.Format ("{0}, {1}", typeName, executingAssemblyName));
		}
		if (!IsAllowed (returnType))
		{
			throw new SerializationException (string.Format ("Type not permitted: {0}", typeName));
		}
		return returnType;
	}

	/// <summary>
	/// Allowed types are primitives, enums, strings and the listed value types; arrays of allowed
	/// types; types from the running assembly; and generics from Nullable,
	/// System.Collections.Generic or the running assembly whose type arguments are all allowed.
	/// Example: List&lt;Int32&gt; passes, but Dictionary&lt;String, Object&gt; fails because Object
	/// is none of these.
	/// </summary>
	private static bool IsAllowed (Type type)
	{
		if (type == null)
			return false;
		if (type.IsArray)
			return IsAllowed (type.GetElementType ());
		if (type.IsPrimitive || type.IsEnum || type == typeof (string) || type == typeof (decimal) || type == typeof (DateTime) || type == typeof (TimeSpan) || type == typeof (Guid))
			return true;
		if (type.IsGenericType)
		{
			var definition = type.GetGenericTypeDefinition ();
			if (definition != typeof (Nullable<>) && definition.Namespace != "System.Collections.Generic" && definition.Assembly != Assembly.GetExecutingAssembly ())
				return false;
			foreach (var argument in type.GetGenericArguments ())
			{
				if (!IsAllowed (argument))
					return false;
			}
			return true;
		}
		return type.Assembly == Assembly.GetExecutingAssembly ();
	}
}
