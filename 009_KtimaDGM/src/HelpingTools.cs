using System.Collections.Generic;
using System.Linq;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.EditorInput;

namespace KtimaDGM
{
    public static class HelpingTools
    {
        /// <summary>
        /// The single-line texts (DBText) on the layer; none gives an empty list.
        /// </summary>
        public static List<ObjectId> GetTxtEntities(string layer)
        {
            var result = Active.Editor.SelectAll(new SelectionFilter(new[] { new TypedValue((int)DxfCode.LayerName, layer) }));
            if (result.Status != PromptStatus.OK)
            {
                return new List<ObjectId>();
            }
            return result.Value.GetObjectIds().Where(id => id.ObjectClass.Name == "AcDbText").ToList();
        }
    }
}
