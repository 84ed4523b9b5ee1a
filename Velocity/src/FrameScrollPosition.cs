/*
 * Immutable value pairing a frame name with an X,Y scroll offset; all three values are set once by
 * the constructor and exposed only through read-only properties.
 */
namespace Velocity
{
    public struct FrameScrollPosition
    {

        public FrameScrollPosition(string frameName, int x, int y)
        {
            _frameName = frameName;
            _x = x;
            _y = y;
        }

        private readonly string _frameName;
        private readonly int _x;
        private readonly int _y;

        public string FrameName { get { return _frameName; } }
        public int X { get { return _x; } }
        public int Y { get { return _y; } }


    }
}
