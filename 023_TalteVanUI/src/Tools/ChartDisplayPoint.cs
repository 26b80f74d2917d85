/*
 * Holds an immutable pair of float chart coordinates, set once by the constructor and exposed only
 * through read-only getters.
 */
namespace TalteVan.UI.Tools
{
    public struct ChartDisplayPoint
    {
        private readonly float _x;
        private readonly float _y;

        public ChartDisplayPoint(float x, float y)
        {
            _x = x;
            _y = y;
        }

        public float X
        {
            get { return _x; }
        }

        public float Y
        {
            get { return _y; }
        }


    }
}
