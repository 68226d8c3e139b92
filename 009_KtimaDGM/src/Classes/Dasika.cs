using System;
using Sydevex.Maps.Extensions;

namespace KtimaDGM.Classes
{
    public static class Dasika
    {
        /// <summary>
        /// True when every text field of the shapefile reads as valid text in the encoding;
        /// otherwise false, with the reason in errorMessage.
        /// </summary>
        public static bool ShpTest(string filePath, out string errorMessage, string encoding)
        {
            try
            {
                if (ShapefileReader.ContainsInvalidCharacters(filePath, encoding))
                {
                    errorMessage = $"Μη έγκυροι χαρακτήρες με την κωδικοποίηση {encoding}";
                    return false;
                }
                errorMessage = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}
