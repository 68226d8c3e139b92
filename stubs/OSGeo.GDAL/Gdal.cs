// Stand-in for GDAL's C# bindings (OSGeo.GDAL), which are not served: Gdal, Dataset and Band with
// the members Sydevex.Maps calls, handing on to Debian's libgdal (package libgdal32) through GDAL's
// C API.
using System;
using System.Runtime.InteropServices;

namespace OSGeo.GDAL
{
    public enum Access
    {
        GA_ReadOnly = 0,
        GA_Update = 1
    }

    public enum CPLErr
    {
        CE_None = 0,
        CE_Debug = 1,
        CE_Warning = 2,
        CE_Failure = 3,
        CE_Fatal = 4
    }

    public static class Gdal
    {
        internal const string Library = "libgdal.so.32";

        [DllImport(Library, EntryPoint = "GDALAllRegister")]
        public static extern void AllRegister();

        [DllImport(Library)]
        private static extern IntPtr GDALOpen(string fileName, Access access);

        [DllImport(Library)]
        private static extern IntPtr CPLGetLastErrorMsg();

        public static Dataset Open(string fileName, Access access)
        {
            var handle = GDALOpen(fileName, access);
            if (handle == IntPtr.Zero)
            {
                throw new ApplicationException(Marshal.PtrToStringAnsi(CPLGetLastErrorMsg()));
            }
            return new Dataset(handle);
        }
    }

    public class Dataset : IDisposable
    {
        private IntPtr _handle;

        internal Dataset(IntPtr handle)
        {
            _handle = handle;
        }

        [DllImport(Gdal.Library)]
        private static extern CPLErr GDALGetGeoTransform(IntPtr dataset, double[] transform);

        [DllImport(Gdal.Library)]
        private static extern int GDALGetRasterXSize(IntPtr dataset);

        [DllImport(Gdal.Library)]
        private static extern int GDALGetRasterYSize(IntPtr dataset);

        [DllImport(Gdal.Library)]
        private static extern IntPtr GDALGetRasterBand(IntPtr dataset, int band);

        [DllImport(Gdal.Library)]
        private static extern void GDALClose(IntPtr dataset);

        public int RasterXSize => GDALGetRasterXSize(_handle);

        public int RasterYSize => GDALGetRasterYSize(_handle);

        public void GetGeoTransform(double[] argout) => GDALGetGeoTransform(_handle, argout);

        /// <summary>
        /// A band number out of range gives a Band around a zero handle here, whereas the bindings
        /// give null.
        /// </summary>
        public Band GetRasterBand(int nBand) => new Band(GDALGetRasterBand(_handle, nBand));

        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
            {
                GDALClose(_handle);
                _handle = IntPtr.Zero;
            }
        }
    }

    public class Band
    {
        private const int GF_Read = 0;
        private const int GDT_Float64 = 7;
        private readonly IntPtr _handle;

        internal Band(IntPtr handle)
        {
            _handle = handle;
        }

        [DllImport(Gdal.Library)]
        private static extern CPLErr GDALRasterIO(IntPtr band, int rwFlag, int xOff, int yOff, int xSize, int ySize,
            double[] buffer, int bufXSize, int bufYSize, int bufType, int pixelSpace, int lineSpace);

        [DllImport(Gdal.Library)]
        private static extern double GDALGetRasterNoDataValue(IntPtr band, out int success);

        /// <summary>
        /// Reads a window of the band into buffer as doubles, resampled to buf_xSize by buf_ySize;
        /// pixelSpace and lineSpace are in bytes, 0 for packed.
        /// </summary>
        public CPLErr ReadRaster(int xOff, int yOff, int xSize, int ySize, double[] buffer, int buf_xSize, int buf_ySize, int pixelSpace, int lineSpace)
        {
            return GDALRasterIO(_handle, GF_Read, xOff, yOff, xSize, ySize, buffer, buf_xSize, buf_ySize, GDT_Float64, pixelSpace, lineSpace);
        }

        public void GetNoDataValue(out double val, out int hasval)
        {
            val = GDALGetRasterNoDataValue(_handle, out hasval);
        }
    }
}
