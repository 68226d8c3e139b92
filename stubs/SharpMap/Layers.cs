// Stand-in for SharpMap's layers (SharpMap.Layers), which are not served. A renderer is not
// rebuilt: the layers only hold the coordinate systems and transformations given to them.
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace SharpMap.Layers
{
    public abstract class Layer
    {
        public int SRID { get; set; }

        public ICoordinateTransformation CoordinateTransformation { get; set; }

        public ICoordinateTransformation ReverseCoordinateTransformation { get; set; }
    }

    public class VectorLayer : Layer
    {
    }

    public class LabelLayer : Layer
    {
    }

    public class GdalRasterLayer : Layer
    {
        /// <summary>
        /// The raster's own coordinate system, as WKT.
        /// </summary>
        public string Projection { get; set; }

        /// <summary>
        /// The system the raster is to be drawn in.
        /// </summary>
        public CoordinateSystem TargetCoordinateSystem { get; private set; }

        public void ReprojectToCoordinateSystem(CoordinateSystem coordinateSystem)
        {
            TargetCoordinateSystem = coordinateSystem;
        }
    }
}
