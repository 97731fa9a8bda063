// Stand-in for the Unity engine (UnityEngine.Rect): a 2D rectangle.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		private float xMinValue;
		private float yMinValue;
		private float widthValue;
		private float heightValue;

		public Rect(float x, float y, float width, float height)
		{
			xMinValue = x;
			yMinValue = y;
			widthValue = width;
			heightValue = height;
		}

		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
		{
		}

		public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }

		public float x { get { return xMinValue; } set { xMinValue = value; } }
		public float y { get { return yMinValue; } set { yMinValue = value; } }
		public float width { get { return widthValue; } set { widthValue = value; } }
		public float height { get { return heightValue; } set { heightValue = value; } }

		public Vector2 position
		{
			get { return new Vector2(xMinValue, yMinValue); }
			set { xMinValue = value.x; yMinValue = value.y; }
		}

		public Vector2 size
		{
			get { return new Vector2(widthValue, heightValue); }
			set { widthValue = value.x; heightValue = value.y; }
		}

		public Vector2 center
		{
			get { return new Vector2(xMinValue + widthValue / 2f, yMinValue + heightValue / 2f); }
			set { xMinValue = value.x - widthValue / 2f; yMinValue = value.y - heightValue / 2f; }
		}

		public Vector2 min { get { return new Vector2(xMin, yMin); } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } }

		/// <summary>
		/// With a negative width, this stub gives the smaller edge as xMin and the larger as xMax.
		/// For example, x 5 and width -3 give xMin 2 and xMax 5. Unity returns x and x + width
		/// unchanged, here 5 and 2. The same holds for yMin and yMax.
		/// </summary>
		public float xMin
		{
			get { return Math.Min(xMinValue, xMinValue + widthValue); }
			set { float oldXMax = xMax; xMinValue = value; widthValue = oldXMax - xMinValue; }
		}

		public float yMin
		{
			get { return Math.Min(yMinValue, yMinValue + heightValue); }
			set { float oldYMax = yMax; yMinValue = value; heightValue = oldYMax - yMinValue; }
		}

		public float xMax
		{
			get { return Math.Max(xMinValue, xMinValue + widthValue); }
			set { widthValue = value - xMinValue; }
		}

		public float yMax
		{
			get { return Math.Max(yMinValue, yMinValue + heightValue); }
			set { heightValue = value - yMinValue; }
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point)
		{
			return Contains(new Vector2(point.x, point.y));
		}

		public bool Overlaps(Rect other)
		{
			return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
		}

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
		{
			return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
		}

		public static bool operator ==(Rect a, Rect b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(Rect a, Rect b)
		{
			return !a.Equals(b);
		}

		public bool Equals(Rect other)
		{
			return xMinValue == other.xMinValue && yMinValue == other.yMinValue && widthValue == other.widthValue && heightValue == other.heightValue;
		}

		public override bool Equals(object other)
		{
			return other is Rect r && Equals(r);
		}

		public override int GetHashCode()
		{
			return xMinValue.GetHashCode() ^ (widthValue.GetHashCode() << 2) ^ (yMinValue.GetHashCode() >> 2) ^ (heightValue.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
		}
	}
}
