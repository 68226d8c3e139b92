/*
 * Passes the named shell and holes unchanged to the NetTopologySuite Polygon constructor.
 */
using NetTopologySuite.Geometries;

namespace Sydevex.Maps.PointNames
{
	public partial class PolygonWithPointNames : Polygon
	{
		public PolygonWithPointNames(LinearRingWithPointNames shell, LinearRingWithPointNames[] holes)
			: base(shell, holes)
		{
		}
	}
}
