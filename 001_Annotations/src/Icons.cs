using System.Drawing;

namespace Annotations
{
    // The node icons. Their art is not shipped: each is a fresh blank 16x16 bitmap (callers set its Tag).
    internal static class Icons
    {
        internal static Image Default() => new Bitmap(16, 16);
        internal static Image Array() => new Bitmap(16, 16);
        internal static Image Method() => new Bitmap(16, 16);
        internal static Image Object() => new Bitmap(16, 16);
        internal static Image Source() => new Bitmap(16, 16);
        internal static Image File() => new Bitmap(16, 16);
    }
}
