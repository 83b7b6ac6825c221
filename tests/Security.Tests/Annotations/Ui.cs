using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Annotations;
using Opc.UaFx;

namespace Security.Tests.Annotations
{
    /// <summary>Reaches the designer's private controls and builds server nodes as the stub client reads them.</summary>
    internal static class Ui
    {
        /// <summary>
        /// Fields are looked up by name. A renamed designer field makes GetField return null, and
        /// this then throws NullReferenceException.
        /// </summary>
        internal static T Get<T>(object owner, string field) =>
            (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        internal static void Pump(Func<bool> done, int ms = 5000)
        {
            // Window messages are processed so UI-thread callbacks can run. It returns on success
            // or timeout without saying which.
            for (var end = DateTime.Now.AddMilliseconds(ms); !done() && DateTime.Now < end;) {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Fills the attributes as the stub client does from a READ. The node gets no parent.
        /// </summary>
        internal static WatchNode Variable(string name, int dataType, object value, OpcAccessLevel access, bool history = false)
        {
            var info = new OpcNodeInfo(name);
            info.SetAttribute(OpcAttribute.NodeClass, OpcNodeClass.Variable);
            info.SetAttribute(OpcAttribute.DisplayName, name);
            info.SetAttribute(OpcAttribute.Description, name + " description");
            info.SetAttribute(OpcAttribute.DataType, dataType);
            info.SetAttribute(OpcAttribute.AccessLevel, access);
            info.SetAttribute(OpcAttribute.Historizing, history);
            info.SetAttribute(OpcAttribute.Value, value);
            return new WatchNode(null, info);
        }

        /// <summary>
        /// No value, data type or access level is set, only class, name and arguments.
        /// </summary>
        internal static WatchNode Node(string name, OpcNodeClass cls, params OpcArgumentInfo[] arguments)
        {
            var info = new OpcNodeInfo(name);
            info.SetAttribute(OpcAttribute.NodeClass, cls);
            info.SetAttribute(OpcAttribute.DisplayName, name);
            info.Arguments.AddRange(arguments);
            return new WatchNode(null, info);
        }

        /// <summary>
        /// Each control comes before its own children.
        /// </summary>
        internal static Control[] All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c))).ToArray();
    }
}
