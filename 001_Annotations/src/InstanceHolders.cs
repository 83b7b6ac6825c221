using System.Collections.Generic;
using System.Drawing;
using OpcWatch;

namespace Annotations
{
    // Proxies the code calls in place of the members they forward to. The icon art is missing: each icon is a fresh
    // blank 16x16 bitmap (callers set its Tag).
    internal static class InstanceHolder21 { internal static RootForm.TreeNodeDrawing acx() => new RootForm.TreeNodeDrawing(); }
    internal static class InstanceHolder22 { internal static string adb(WatchNode n) => n.Name; }
    internal static class InstanceHolder54 { internal static Image afm() => new Bitmap(16, 16); }
    internal static class InstanceHolder58 { internal static Image afu() => new Bitmap(16, 16); }
    internal static class InstanceHolder60 { internal static string afy(WatchProject p) => p.Uri; }
    internal static class InstanceHolder65 { internal static bool agi(WatchNode n) => n.Status; }
    internal static class InstanceHolder71 { internal static void agv(WatchNode n, bool status) => n.Status = status; }
    internal static class InstanceHolder98 { internal static Image aiw() => new Bitmap(16, 16); }
    internal static class InstanceHolder99 { internal static Opc.UaFx.OpcAccessLevel aiz(WatchNode n) => n.AccessLevel; }
    internal static class InstanceHolder105 { internal static Image ajk() => new Bitmap(16, 16); }
    internal static class InstanceHolder108 { internal static Image ajq() => new Bitmap(16, 16); }
    internal static class InstanceHolder118 { internal static List<WatchNode> akm(WatchNode n) => n.Nodes; }
    internal static class InstanceHolder120
    {
        internal static VariantType akp(WatchNode n) => n.Type;
        internal static VariantType akq(WatchNode n) => n.Type;
    }
    internal static class InstanceHolder126 { internal static void alb(WatchNode n, object value) => n.ValueSave = value; }
    internal static class InstanceHolder137 { internal static Image alw() => new Bitmap(16, 16); }
}
