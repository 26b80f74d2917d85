using System.Drawing;

namespace DRAROVIO
{
    /// <summary>
    /// The cursor and button images. They are blank placeholders of the images' size.
    /// </summary>
    internal class Resource1
    {
        internal static Bitmap cross { get { return new Bitmap(32, 32); } }
        internal static Bitmap cross_minus { get { return new Bitmap(32, 32); } }
        internal static Bitmap cross_plus { get { return new Bitmap(32, 32); } }
        internal static Bitmap button { get { return new Bitmap(16, 16); } }
    }
}
