using System;
using Opc.UaFx;

namespace Annotations
{
    public sealed partial class WatchNode
    {
        // CLR types of the OPC UA built-in types 1 (Boolean) to 13 (DateTime).
        private static readonly Type[] ClrTypes = { null, typeof(bool), typeof(sbyte), typeof(byte), typeof(short), typeof(ushort),
            typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(string), typeof(DateTime) };

        /// <summary>Takes kind or data type, description, access level, history flag and value from the server node.</summary>
        private void ReadAttributes()
        {
            description = Read(OpcAttribute.Description) as string;
            // Set before the value, so the element nodes made from an array take the parent's status.
            status = true;
            switch (Read(OpcAttribute.NodeClass) as OpcNodeClass?) {
                case OpcNodeClass.Variable:
                    type = (VariantType)(int)Read(OpcAttribute.DataType);
                    accessLevel = (OpcAccessLevel)Read(OpcAttribute.AccessLevel);
                    hasHistory = (bool)Read(OpcAttribute.Historizing);
                    ValueSave = Read(OpcAttribute.Value);
                    break;
                case OpcNodeClass.Method:
                    type = VariantType.Method;
                    foreach (var argument in node.Arguments) {
                        nodes.Add(new WatchNode(this, argument));
                    }
                    break;
                case OpcNodeClass.File:
                    type = VariantType.File;
                    fileData = Read(OpcAttribute.Value) as byte[] ?? fileData;
                    break;
                default:
                    type = VariantType.Object;
                    break;
            }
        }

        private object Read(OpcAttribute attribute) => node.Attribute(attribute)?.Value.Value;

        /// <summary>Converts an entered value to the node's type; text for a byte string becomes its UTF-8 bytes.</summary>
        private object ConvertValue(object value)
        {
            if ((int)type == ConstantTable.GetInt(5964)) {
                return value as byte[] ?? System.Text.Encoding.UTF8.GetBytes(Convert.ToString(value));
            }
            var clrType = (int)type > 0 && (int)type < ClrTypes.Length ? ClrTypes[(int)type] : null;
            return clrType == null || value == null ? value : Convert.ChangeType(value, clrType);
        }
    }
}
