using GeoAPI.Geometries;

using NetTopologySuite;
using NetTopologySuite.Geometries;

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using SharpMap.Data;
using SharpMap.Data.Providers;

namespace Sydevex.Maps.Extensions
{

    public static class ShapefileReader
    {

        /// <summary>
        /// Creates a list of the encodings in the order of priority. At first, the encodings
        /// ISO-8859-1, ibm737, windows-1253, UTF-8 are placed in this order, due to Greek specialization. In addition to this 
        /// the rest are inserted in alphabetical order.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string SuggestCodePage(string file)
        {
            // Each name is inserted at the front in turn, so the final order is reversed:
            // ISO-8859-1, ibm737, windows-1253, utf-8, then the rest alphabetically.
            List<string> listWithPriority = new List<string>();
            listWithPriority.Add("utf-8");
            listWithPriority.Add("windows-1253");
            listWithPriority.Add("ibm737");
            listWithPriority.Add("ISO-8859-1");

            // move these at first
            List<string> all = GetEncodings();
            foreach (string name in listWithPriority)
            {
                // Remove first so a name that is already listed is not duplicated; a name the
                // platform lacks is still inserted and tried.
                all.Remove(name);
                all.Insert(0, name);
            }

            // get the first that does not have invalid characters
            foreach (string encoding in all)
            {
                // Each candidate reopens the shapefile and reads every row, so the cost grows with
                // encodings times rows.
                if (!ContainsInvalidCharacters(file, encoding))
                {
                    return encoding;
                }
            }
            // Null when every encoding yields at least one rejected character.
            return null;
        }
        
        public static ShapeFile GetShapeFile(string file, string codepage = "")
        {
            // the least that can be done to avoid breaking the static constructors' code
            // required in cases where netTopologySuite is not used, eg for polygon operation
            // throws exception "IGeometryServices has not been initialized" from Geometry static constructor
            NtsGeometryServices.Instance = new NtsGeometryServices();

            ShapeFile shp = new ShapeFile(file);

            // An explicit codepage wins; the .cpg file is read only when none is given.
            if (string.IsNullOrEmpty(codepage)) codepage = shp.GetCodepageFromCpg();
            if (!string.IsNullOrEmpty(codepage))
            {
                try
                {
                    // Any lookup failure becomes one generic exception, so the bad name is not
                    // reported.
                    shp.Encoding = Encoding.GetEncoding(codepage);
                }
                catch (Exception)
                {
                    throw new Exception("codepage not recognized");
                }
            }

            return shp;
        }

        /// <summary>
        /// Gets the codepage defined in cpg file. first replaces the extension of the filename
        /// of the ShapeFile with cpg. for example myfile.shp -> myfile.cpg. If such file exists
        /// it reads the first line as codepage and returns it, else null
        /// this method does not require filestream to be acquired.
        /// </summary>
        /// <param name="shp"></param>
        /// <returns></returns>
        private static string GetCodepageFromCpg(this ShapeFile shp)
        {
            string file = shp.Filename;
            // Example: C:\data\parcels.shp gives C:\data\parcels.cpg.
            string filetocheck = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file)) + ".cpg";

            if (File.Exists(filetocheck))
            {
                using(StreamReader st = new StreamReader(filetocheck))
                {
                    // Only the first line is read; surrounding spaces are trimmed and the letter
                    // case is ignored, so " UTF-8" matches utf-8.
                    string codepage = st.ReadLine()?.Trim();
                    st.Close();

                    // possibly reasons of not found the codepage is that the name in .cpg is different than what is given for encoding
                    // let's also check the following for windows case: windows-codepage-number

                    // fetch codepage by name
                    if (GetEncodings().Contains(codepage, StringComparer.OrdinalIgnoreCase))
                    {
                        return codepage;
                    }
                    // fetch codepage by number
                    else if (GetEncodings().Contains("windows-" + codepage, StringComparer.OrdinalIgnoreCase))
                    {
                        // Lets a bare number such as "1253" resolve to "windows-1253".
                        return "windows-" + codepage;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets a generic list of all available encodings, ordered by name.
        /// </summary>
        /// <returns></returns>
        public static List<string> GetEncodings()
        {
            return Encoding.GetEncodings().Select(x => x.Name).OrderBy(x => x).ToList();
        }

        /// <summary>
        /// Reads all text values of the table and evaluates these if they contain any characters
        /// outside those allowed by the regex
        /// </summary>
        /// <param name="file"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>

        public static bool ContainsInvalidCharacters(string file, string encoding)
        {
            // A value counts as invalid when it holds any character outside Latin and Greek
            // letters, digits and the listed punctuation; accented Greek ranges are included.
            Regex r = new Regex(@".*[^A-Za-zΑ-Ωα-ωά-ώΆ-ΏϊΪϋΫ0-9!@#%;:|{},/<>&\\\.\[\]\$\^\*\+\?\- ].*");

            FeatureDataTable dataTable = GetDataSet(GetShapeFile(file,encoding)).Tables[0];
            for (int i = 0; i < dataTable.Columns.Count; i++)
            {
                if (dataTable.Columns[i].DataType == typeof(string))
                {
                    for (int j = 0; j < dataTable.Rows.Count; j++)
                    {
                        object o = dataTable.Rows[j][i];
                        // Null fields and empty strings are skipped and never count as invalid.
                        if (o != DBNull.Value)
                        {
                            string val = o.ToString();
                            if (!string.IsNullOrEmpty(val) && r.IsMatch(val))
                            {
                                return true;
                            }
                        }
                    }
                    
                }
            }
            return false;
        }

        public static FeatureDataSet GetDataSet(ShapeFile shp, Polygon geomPolygon = null)
        {
            FeatureDataSet ds = new FeatureDataSet();
            // Unbounded envelope so the query returns every feature in the file.
            Envelope env = new Envelope(double.MinValue, double.MaxValue, double.MinValue, double.MaxValue);
            if (geomPolygon != null)
            {
                env = geomPolygon.EnvelopeInternal;
            }
            // The using disposes the shapefile, so the caller's instance cannot be reused after
            // this call.
            using (shp)
            {
                shp.DoTrueIntersectionQuery = true;
                shp.Open();
                // get the features
                shp.ExecuteIntersectionQuery(env, ds);

                shp.Close();
            }
            return ds;
        }


    }
}
