/*
 * Extension methods here lazily yield an attribute provider's custom attributes, either all of
 * them or only those of one type, and enums name string encodings, variant value types and
 * security settings. Each enumerator fetches the provider's attribute array once, then walks it
 * with a start index and a step read from ConstantTable. Each encoding and variant-type member
 * carries an EnumLabel.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Annotations;
using OpcWatch;

namespace Annotations
{
	public static class AttributeEnumerators
	{
		/// <summary>
		/// As an iterator, the null check and attribute fetch run only when enumeration starts, not
		/// at call time.
		/// </summary>
		public static IEnumerable<Attribute> GetAttributes(this ICustomAttributeProvider provider, bool inherit)
		{
			if (provider == null)
			{
				throw new ArgumentNullException(StringTable.GetString(5535));
			}
			object[] attributes = provider.GetCustomAttributes(inherit);
			// Start index and step come from ConstantTable, so which elements get yielded depends
			// on those values.
			for (int i = ConstantTable.GetInt(6488); i < attributes.Length; i += ConstantTable.GetInt(6504))
			{
				yield return (Attribute)attributes[i];
			}
		}

		public static IEnumerable<T> GetAttributes<T>(this ICustomAttributeProvider provider, bool inherit) where T : Attribute
		{
			if (provider == null)
			{
				throw new ArgumentNullException(StringTable.GetString(5535));
			}
			// The provider filters by T here, so casting each element to T in the loop holds.
			object[] attributes = provider.GetCustomAttributes(typeof(T), inherit);
			for (int i = ConstantTable.GetInt(6536); i < attributes.Length; i += ConstantTable.GetInt(6552))
			{
				yield return (T)attributes[i];
			}
		}
	}
}
namespace Annotations
{
	public enum StringEncoding
	{
		[EnumLabel("Text")]
		Text,
		[EnumLabel("Hex")]
		Hex
	}
}
namespace Annotations
{
	/// <summary>
	/// Members below Null are negative; from Bool upward, values count up from 1.
	/// </summary>
	public enum VariantType
	{
		[EnumLabel("Method")]
		Method = -1,
		[EnumLabel("Object")]
		Object = -2,
		[EnumLabel("Source")]
		Source = -3,
		[EnumLabel("File")]
		File = -4,
		[EnumLabel("Null")]
		Null = 0,
		[EnumLabel("Bool")]
		Bool = 1,
		[EnumLabel("SByte")]
		SByte,
		[EnumLabel("Byte")]
		Byte = 3,
		[EnumLabel("Int16")]
		Int16,
		[EnumLabel("UInt16")]
		UInt16,
		[EnumLabel("Int32")]
		Int32,
		[EnumLabel("UInt32")]
		UInt32,
		[EnumLabel("Int64")]
		Int64,
		[EnumLabel("UInt64")]
		UInt64,
		[EnumLabel("Float")]
		Float,
		[EnumLabel("Double")]
		Double,
		[EnumLabel("String")]
		String,
		[EnumLabel("DateTime")]
		DateTime,
		[EnumLabel("Guid")]
		Guid,
		[EnumLabel("ByteString")]
		ByteString,
		[EnumLabel("XmlElement")]
		XmlElement,
		[EnumLabel("NodeId")]
		NodeId = 17,
		[EnumLabel("ExpandedNodeId")]
		ExpandedNodeId,
		[EnumLabel("StatusCode")]
		StatusCode,
		[EnumLabel("QualifiedName")]
		QualifiedName,
		[EnumLabel("LocalizedText")]
		LocalizedText,
		[EnumLabel("ExtensionObject")]
		ExtensionObject,
		/// <summary>
		/// ExtensionObjectArray sits outside the sequence at 296, and DataValue is set back to 23,
		/// so Variant becomes 24.
		/// </summary>
		[EnumLabel("ExtensionObjectArray")]
		ExtensionObjectArray = 296,
		[EnumLabel("DataValue")]
		DataValue = 23,
		[EnumLabel("Variant")]
		Variant,
		[EnumLabel("DiagnosticInfo")]
		DiagnosticInfo = 25,
		[EnumLabel("Number")]
		Number,
		[EnumLabel("Integer")]
		Integer,
		[EnumLabel("UInteger")]
		UInteger,
		[EnumLabel("Enumeration")]
		Enumeration = 29
	}
}
namespace OpcWatch
{
	[Serializable]
	public enum SecurityAlgorithm
	{
		/// <summary>
		/// Auto is zero, so a default SecurityAlgorithm value is Auto.
		/// </summary>
		Auto,
		Custom,
		None,
		Basic128Rsa15,
		Basic256,
		Basic256Sha256,
		Https
	}

	[DataContract]
	public enum SecurityMode
	{
		/// <summary>
		/// Invalid is zero, so an unset SecurityMode reads as Invalid.
		/// </summary>
		Invalid,
		None,
		Sign,
		SignAndEncrypt
	}
}
