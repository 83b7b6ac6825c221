// Stands in for the OPC UA client SDK that 001_Annotations uses: only the types and members that part calls,
// written from its callers. The data types carry what stubs/OpcServer sends; OpcClient.cs talks to it over TCP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Opc.UaFx
{
    public enum OpcAttribute { NodeClass, DisplayName, Description, DataType, Value, AccessLevel, Historizing }

    public enum OpcNodeClass { Object, Variable, Method, File }

    /// <summary>OPC UA access level bits.</summary>
    [Flags]
    public enum OpcAccessLevel { None = 0, CurrentRead = 1, CurrentWrite = 2, CurrentReadOrWrite = 3, HistoryRead = 4 }

    public sealed class OpcValue
    {
        public OpcValue(object value) { Value = value; }
        public object Value { get; }
    }

    public sealed class OpcAttributeInfo
    {
        public OpcAttributeInfo(object value) { Value = new OpcValue(value); }
        public OpcValue Value { get; }
    }

    public sealed class OpcNodeInfo
    {
        private readonly Dictionary<OpcAttribute, OpcAttributeInfo> attributes = new Dictionary<OpcAttribute, OpcAttributeInfo>();

        public OpcNodeInfo(string nodeId) { NodeId = nodeId; }
        public string NodeId { get; }
        public List<OpcArgumentInfo> Arguments { get; } = new List<OpcArgumentInfo>();

        /// <summary>The attribute's value, or null when the node has none.</summary>
        public OpcAttributeInfo Attribute(OpcAttribute attribute)
        {
            attributes.TryGetValue(attribute, out var info);
            return info;
        }

        public void SetAttribute(OpcAttribute attribute, object value) => attributes[attribute] = new OpcAttributeInfo(value);
    }

    public sealed class OpcArgumentInfo
    {
        public OpcArgumentInfo(string name, int dataType, object defaultValue, string description)
        {
            Name = name;
            DataType = dataType;
            DefaultValue = defaultValue;
            Description = description;
        }
        public string Name { get; }
        /// <summary>OPC UA built-in type id.</summary>
        public int DataType { get; }
        public object DefaultValue { get; }
        public string Description { get; }
    }

    public sealed class OpcHistoryValue
    {
        public OpcHistoryValue(DateTime timestamp, object value, string status)
        {
            Timestamp = timestamp;
            Value = value;
            Status = status;
        }
        public DateTime Timestamp { get; }
        public object Value { get; }
        public string Status { get; }
    }

    public sealed class OpcEndpointDescription
    {
        public OpcEndpointDescription(string endpointUrl, int securityMode, string securityPolicy)
        {
            EndpointUrl = endpointUrl;
            SecurityMode = securityMode;
            SecurityPolicy = securityPolicy;
        }
        public string EndpointUrl { get; }
        /// <summary>OPC UA MessageSecurityMode number (0 invalid, 1 none, 2 sign, 3 sign and encrypt).</summary>
        public int SecurityMode { get; }
        public string SecurityPolicy { get; }
        public override string ToString() => EndpointUrl + " [" + SecurityPolicy + "]";
    }

    /// <summary>Text form of values on the wire: invariant scalars, base64 byte strings, ';'-joined arrays ("6[]"), and text
    /// with '%', '|', ';' and line breaks written as %25, %7C, %3B, %0D and %0A, so no value can split a line, record or array.</summary>
    internal static class OpcCodec
    {
        private static readonly Type[] Types = { null, typeof(bool), typeof(sbyte), typeof(byte), typeof(short), typeof(ushort),
            typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(string), typeof(DateTime) };

        internal static object Decode(string type, string text)
        {
            if (type.EndsWith("[]")) {
                var id = type.Substring(0, type.Length - 2);
                var items = text.Length == 0 ? new string[0] : text.Split(';');
                var array = Array.CreateInstance(ClrType(int.Parse(id)), items.Length);
                for (int i = 0; i < items.Length; i++) {
                    array.SetValue(Decode(id, items[i]), i);
                }
                return array;
            }
            int code = type.Length == 0 ? 0 : int.Parse(type);
            if (code == 15) {
                return Convert.FromBase64String(text);
            }
            var clr = ClrType(code);
            return clr == typeof(object) || clr == typeof(string)
                ? text.Replace("%0A", "\n").Replace("%0D", "\r").Replace("%3B", ";").Replace("%7C", "|").Replace("%25", "%")
                : Convert.ChangeType(text, clr, CultureInfo.InvariantCulture);
        }

        internal static string Encode(object value)
        {
            if (value is byte[] bytes) {
                return Convert.ToBase64String(bytes);
            }
            if (value is Array array) {
                return string.Join(";", array.Cast<object>().Select(Encode));
            }
            if (value is string text) {
                return text.Replace("%", "%25").Replace("|", "%7C").Replace(";", "%3B").Replace("\r", "%0D").Replace("\n", "%0A");
            }
            if (value is DateTime time) {
                return time.ToString("o", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static Type ClrType(int code) => code > 0 && code < Types.Length ? Types[code] : typeof(object);
    }
}
