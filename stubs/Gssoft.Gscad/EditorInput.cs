// Stand-in for GstarCAD's command line (Gssoft.Gscad.EditorInput): prompts read a line from
// standard input, messages are written to standard output, selections come from model space.
using System;
using System.Linq;
using Gssoft.Gscad.ApplicationServices;
using Gssoft.Gscad.DatabaseServices;

namespace Gssoft.Gscad.EditorInput
{
    public enum PromptStatus
    {
        None = 5000,
        OK = 5100,
        Error = -5001,
        Cancel = -5002
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; }

        public string StringResult { get; }
    }

    public class PromptEntityResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId objectId)
        {
            Status = status;
            ObjectId = objectId;
        }

        public PromptStatus Status { get; }

        public ObjectId ObjectId { get; }
    }

    public class SelectionFilter
    {
        public SelectionFilter(TypedValue[] value)
        {
            Values = value;
        }

        internal TypedValue[] Values { get; }
    }

    public class SelectionSet
    {
        private readonly ObjectId[] _ids;

        internal SelectionSet(ObjectId[] ids)
        {
            _ids = ids;
        }

        public ObjectId[] GetObjectIds() => _ids.ToArray();
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }

        public SelectionSet Value { get; }
    }

    public class Editor
    {
        private readonly Document _document;

        internal Editor(Document document)
        {
            _document = document;
        }

        /// <summary>
        /// The entities of model space that pass the filter; of its codes the stand-in knows the
        /// layer name, a comma-separated list matched without case. Nothing found gives Error.
        /// </summary>
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            var database = _document.Database;
            var blockTable = (BlockTable)database.BlockTableId.GetObject(OpenMode.ForRead);
            var modelSpace = (BlockTableRecord)blockTable[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead);
            var layers = filter.Values.Where(v => v.TypeCode == (short)DxfCode.LayerName)
                .SelectMany(v => v.Value.ToString().Split(',')).ToList();
            var ids = modelSpace.Where(id => !id.Object.IsErased)
                .Where(id => layers.Count == 0 || layers.Contains(((Entity)id.Object).Layer, StringComparer.OrdinalIgnoreCase)).ToArray();
            return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        /// <summary>
        /// Shows the prompt and reads the answer from standard input; end of input cancels.
        /// </summary>
        public PromptResult GetString(string message)
        {
            Console.Write(message);
            var answer = Console.In.ReadLine();
            return answer == null ? new PromptResult(PromptStatus.Cancel, null) : new PromptResult(PromptStatus.OK, answer);
        }

        /// <summary>
        /// Shows the prompt and reads a point "x,y" from standard input: the first entity of model
        /// space whose extents hold it is picked (none: Error). An empty answer gives None, as
        /// Enter does at an optional prompt; end of input cancels.
        /// </summary>
        public PromptEntityResult GetEntity(string message)
        {
            var answer = GetString(message);
            if (answer.Status != PromptStatus.OK || answer.StringResult.Trim().Length == 0)
            {
                return new PromptEntityResult(answer.Status == PromptStatus.OK ? PromptStatus.None : answer.Status, default(ObjectId));
            }
            var xy = answer.StringResult.Split(',').Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            var blockTable = (BlockTable)_document.Database.BlockTableId.GetObject(OpenMode.ForRead);
            var picked = ((BlockTableRecord)blockTable[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead))
                .Where(id => !id.Object.IsErased).FirstOrDefault(id =>
                {
                    var extents = ((Entity)id.Object).GeometricExtents;
                    return extents.MinPoint.X <= xy[0] && xy[0] <= extents.MaxPoint.X && extents.MinPoint.Y <= xy[1] && xy[1] <= extents.MaxPoint.Y;
                });
            return new PromptEntityResult(picked.IsNull ? PromptStatus.Error : PromptStatus.OK, picked);
        }

        public void WriteMessage(string message)
        {
            Console.Write(message);
        }

        public void UpdateScreen()
        {
        }
    }
}
