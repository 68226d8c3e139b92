/*
 * A map coordinate that carries a text label and a rectangular box for drawing it. The box's size
 * comes from measuring the label once with a shared GDI+ graphics object. That measurement is then
 * scaled to the requested Height. Setting Height or LabelCenter rebuilds both the Envelope and the
 * polygon form of the box, which placement code queries for collisions. Equality also compares the
 * label, not just the position.
 */
using System.Collections.Generic;
using GeoAPI.Geometries;
using System.Drawing;
using Sydevex.Maps.Extensions;

namespace Sydevex.Maps.PointNames
{
	public class CoordinateWithLabel : Coordinate
	{
		private double width;

		private double height;

		private Envelope envelope;

		private IPolygon polygon;

		private Coordinate labelcenter;

		/// <summary>
		/// Reference font for measuring. Width divides by its Height, so only the label's
		/// width-to-height ratio carries over, never this size.
		/// </summary>
		private static Font Font = new Font("Arial", 10f, GraphicsUnit.Point);

		/// <summary>
		/// The one-pixel bitmap only supplies a Graphics object for MeasureString, and every
		/// instance shares it.
		/// </summary>
		private static Graphics graphics = Graphics.FromImage(new Bitmap(1, 1));

		/// <summary>
		/// The name type's counter value at construction. ComposeZippedName treats neighbours whose
		/// indexes differ by one as a run.
		/// </summary>
		internal int Index { get; private set; }

		public string Label { get; private set; }

		public PointNameType PointNameType { get; set; }

		public Coordinate LabelCenter
		{
			get
			{
				return this.labelcenter;
			}
			internal set
			{
				this.labelcenter = value;
				this.Calculate();
			}
		}

		/// <summary>
		/// Measured width scaled to the current Height. For example, a measured width of 40 with a
		/// Font.Height of 16 and Height 2 gives 5. Width is 0 until Height is set.
		/// </summary>
		public double Width => this.width * this.Height / Font.Height;

		public double Height
		{
			get
			{
				return this.height;
			}
			internal set
			{
				this.height = value;
				this.Calculate();
			}
		}

		public Envelope EnvelopeInternal => this.envelope;

		public IGeometry Envelope => this.polygon;

		public bool? Collides { get; internal set; }

		public string TextStyle => this.PointNameType.TextStyle;

		public string Layer => this.PointNameType.Layer;

		public object UserData { get; set; }

		public CoordinateWithLabel(Coordinate coordinate, PointNameType pointNameType)
			: this(coordinate, pointNameType.ComposeName(), pointNameType)
		{
		}

		public CoordinateWithLabel(Coordinate coordinate, string label, PointNameType pointNameType)
			: base(coordinate)
		{
			this.PointNameType = pointNameType;
			this.Label = label;
			this.Index = pointNameType.GetCurrentIndex();
			// Measured once from the label given here. SetLabel does not measure again.
			this.width = graphics.MeasureString(this.Label, Font).Width;
			this.Calculate();
		}

		public new bool Equals(object obj)
		{
			CoordinateWithLabel coordinateWithLabel = obj as CoordinateWithLabel;
			if (coordinateWithLabel != null)
			{
				// True only when the other object is a CoordinateWithLabel, the base coordinate
				// equality holds and the labels match.
				return base.Equals(obj) && coordinateWithLabel.Label == this.Label;
			}
			return false;
		}

		public new int GetHashCode()
		{
			return (unchecked(1249406046 * -1521134295) + base.GetHashCode()) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Label);
		}

		public void SetLabel(string label)
		{
			this.Label = label;
		}

		private void Calculate()
		{
			// The box is centred on LabelCenter and is Width by Height. It stays null until a
			// center is set, so right after construction both EnvelopeInternal and Envelope are
			// null.
			this.envelope = ((this.LabelCenter == null) ? null : new Envelope(this.LabelCenter.X - this.Width / 2.0, this.LabelCenter.X + this.Width / 2.0, this.LabelCenter.Y - this.Height / 2.0, this.LabelCenter.Y + this.Height / 2.0));
			this.polygon = ((this.LabelCenter == null) ? null : this.envelope.ToPolygon());
		}
	}
}
