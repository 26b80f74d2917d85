// Stand-in for DynamicDataDisplay's DataRect: a rectangle in
// data coordinates whose Y grows upwards, with the helpers the callers use.
using System;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    public struct DataRect
    {
        private double _xMin;
        private double _yMin;
        private double _width;
        private double _height;

        public DataRect(double xMin, double yMin, double width, double height)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Width and height cannot be negative.");
            }
            _xMin = xMin;
            _yMin = yMin;
            _width = width;
            _height = height;
        }

        public DataRect(Point point1, Point point2)
            : this(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y), Math.Abs(point2.X - point1.X), Math.Abs(point2.Y - point1.Y))
        {
        }

        public DataRect(Rect rect)
        {
            if (rect.IsEmpty)
            {
                this = Empty;
            }
            else
            {
                _xMin = rect.X;
                _yMin = rect.Y;
                _width = rect.Width;
                _height = rect.Height;
            }
        }

        public static DataRect Empty
        {
            get { return new DataRect { _xMin = double.PositiveInfinity, _yMin = double.PositiveInfinity, _width = double.NegativeInfinity, _height = double.NegativeInfinity }; }
        }

        public bool IsEmpty
        {
            get { return _width < 0; }
        }

        public double XMin { get { return _xMin; } set { _xMin = value; } }
        public double YMin { get { return _yMin; } set { _yMin = value; } }
        public double XMax { get { return IsEmpty ? double.NegativeInfinity : _xMin + _width; } }
        public double YMax { get { return IsEmpty ? double.NegativeInfinity : _yMin + _height; } }

        public double Width
        {
            get { return _width; }
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException("value");
                _width = value;
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException("value");
                _height = value;
            }
        }

        public Point Location
        {
            get { return new Point(_xMin, _yMin); }
            set { _xMin = value.X; _yMin = value.Y; }
        }

        public Point Center
        {
            get { return new Point(_xMin + _width / 2, _yMin + _height / 2); }
        }

        public bool Contains(Point point)
        {
            return !IsEmpty && point.X >= _xMin && point.X <= XMax && point.Y >= _yMin && point.Y <= YMax;
        }

        public void Union(Point point)
        {
            if (IsEmpty)
            {
                this = new DataRect(point.X, point.Y, 0, 0);
                return;
            }
            double xMin = Math.Min(_xMin, point.X);
            double yMin = Math.Min(_yMin, point.Y);
            double xMax = Math.Max(XMax, point.X);
            double yMax = Math.Max(YMax, point.Y);
            this = new DataRect(xMin, yMin, xMax - xMin, yMax - yMin);
        }

        public void Union(DataRect rect)
        {
            if (rect.IsEmpty) return;
            Union(rect.Location);
            Union(new Point(rect.XMax, rect.YMax));
        }

        public static implicit operator DataRect(Rect rect)
        {
            return new DataRect(rect);
        }

        public static implicit operator Rect(DataRect rect)
        {
            return rect.IsEmpty ? Rect.Empty : new Rect(rect._xMin, rect._yMin, rect._width, rect._height);
        }

        public static bool operator ==(DataRect a, DataRect b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(DataRect a, DataRect b)
        {
            return !a.Equals(b);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DataRect)) return false;
            var other = (DataRect)obj;
            if (IsEmpty) return other.IsEmpty;
            return _xMin.Equals(other._xMin) && _yMin.Equals(other._yMin) && _width.Equals(other._width) && _height.Equals(other._height);
        }

        public override int GetHashCode()
        {
            return _xMin.GetHashCode() ^ _yMin.GetHashCode() ^ _width.GetHashCode() ^ _height.GetHashCode();
        }

        public override string ToString()
        {
            return IsEmpty ? "Empty" : string.Format("{0};{1};{2};{3}", _xMin, _yMin, _width, _height);
        }
    }

    public static class DataRectExtensions
    {
        public static DataRect ZoomOutFromCenter(this DataRect rect, double ratio)
        {
            return rect.Zoom(rect.Center, ratio);
        }

        public static DataRect Zoom(this DataRect rect, Point to, double ratio)
        {
            double xMin = to.X - (to.X - rect.XMin) * ratio;
            double yMin = to.Y - (to.Y - rect.YMin) * ratio;
            return new DataRect(xMin, yMin, rect.Width * ratio, rect.Height * ratio);
        }
    }
}
