using System;
using GeoAPI.Geometries;

namespace Sydevex.Maps.PointNames
{
	/// <summary>
	/// The direction from one coordinate to another in radians, measured clockwise from the Y
	/// axis, so that sine gives the X part and cosine the Y part.
	/// </summary>
	public class Angle
	{
		/// <summary>
		/// The raw value in radians, as built or computed.
		/// </summary>
		public double Value { get; }

		/// <summary>
		/// The value in radians brought into [0, 2π).
		/// </summary>
		public double RadValue => ((this.Value % (2.0 * Math.PI)) + 2.0 * Math.PI) % (2.0 * Math.PI);

		public Angle(Coordinate from, Coordinate to)
			: this(Math.Atan2(to.X - from.X, to.Y - from.Y))
		{
		}

		private Angle(double value)
		{
			this.Value = value;
		}

		public static Angle operator +(Angle angle, double radians) => new Angle(angle.Value + radians);

		public static Angle operator -(Angle angle, Angle other) => new Angle(angle.Value - other.Value);

		public static double operator /(Angle angle, double divisor) => angle.Value / divisor;
	}
}
