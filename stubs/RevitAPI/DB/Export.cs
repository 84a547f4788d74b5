// Stand-in for the Revit 2025 API (Autodesk.Revit.DB): the custom exporter, which walks what a
// 3D view shows and calls the context for each element, its family instance and the materials of
// its layers; and the IFC export of a document as a plain IFC-like text.
// Written from the add-in's callers and the public API reference; not Autodesk's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Revit.DB
{
    public enum RenderNodeAction { Proceed = 0, Skip = 1 }

    public abstract class RenderNode
    {
        public string NodeName { get; protected set; } = "";
    }

    public class ViewNode : RenderNode
    {
        internal ViewNode(ElementId viewId) { ViewId = viewId; }
        public ElementId ViewId { get; }
    }

    public class InstanceNode : RenderNode
    {
        internal InstanceNode() { }
    }

    public class LinkNode : RenderNode { }

    public class FaceNode : RenderNode { }

    public class RPCNode : RenderNode { }

    public class LightNode : RenderNode { }

    public class MaterialNode : RenderNode
    {
        internal MaterialNode(ElementId materialId, Material material)
        {
            MaterialId = materialId;
            NodeName = material?.Name ?? "";
            Color = material?.Color ?? new Color(127, 127, 127);
            Transparency = (material?.Transparency ?? 0) / 100.0;
        }

        public ElementId MaterialId { get; }
        public Color Color { get; }
        public double Transparency { get; }
        public bool IsValidObject => true;
    }

    public class PolymeshTopology
    {
    }

    public interface IExportContext
    {
        bool Start();
        void Finish();
        bool IsCanceled();
        RenderNodeAction OnViewBegin(ViewNode node);
        void OnViewEnd(ElementId elementId);
        RenderNodeAction OnElementBegin(ElementId elementId);
        void OnElementEnd(ElementId elementId);
        RenderNodeAction OnInstanceBegin(InstanceNode node);
        void OnInstanceEnd(InstanceNode node);
        RenderNodeAction OnLinkBegin(LinkNode node);
        void OnLinkEnd(LinkNode node);
        RenderNodeAction OnFaceBegin(FaceNode node);
        void OnFaceEnd(FaceNode node);
        void OnRPC(RPCNode node);
        void OnLight(LightNode node);
        void OnMaterial(MaterialNode node);
        void OnPolymesh(PolymeshTopology node);
    }

    public class CustomExporter : IDisposable
    {
        readonly Document document;
        readonly IExportContext context;

        public CustomExporter(Document document, IExportContext context)
        {
            this.document = document ?? throw new ArgumentNullException(nameof(document));
            this.context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public bool IncludeGeometricObjects { get; set; } = true;

        public void Export(View view) => Export(new List<ElementId> { view.Id });

        public void Export(IList<ElementId> viewIds)
        {
            var views = viewIds.Select(id => document.GetElement(id) as View3D).ToList();
            if (views.Count == 0 || views.Any(v => v == null))
                throw new Autodesk.Revit.Exceptions.ArgumentException("Only 3D views can be exported by a custom exporter.");
            if (!context.Start()) return;
            foreach (var view in views)
            {
                if (context.OnViewBegin(new ViewNode(view.Id)) == RenderNodeAction.Skip) continue;
                foreach (var element in new FilteredElementCollector(document, view.Id))
                {
                    if (context.IsCanceled()) break;
                    if (context.OnElementBegin(element.Id) == RenderNodeAction.Proceed)
                    {
                        InstanceNode instance = element is FamilyInstance ? new InstanceNode() : null;
                        if (instance == null || context.OnInstanceBegin(instance) == RenderNodeAction.Proceed)
                        {
                            foreach (var materialId in MaterialsOf(element))
                                context.OnMaterial(new MaterialNode(materialId, document.GetElement(materialId) as Material));
                            // In this stub, each element that proceeds gets one OnPolymesh call
                            // with an empty topology, and no faces, links, RPC objects or lights
                            // are ever reported. Revit passes the triangulated points and facets
                            // of the geometry and calls those other callbacks for what the view
                            // shows.
                            context.OnPolymesh(new PolymeshTopology());
                        }
                        if (instance != null) context.OnInstanceEnd(instance);
                    }
                    context.OnElementEnd(element.Id);
                }
                context.OnViewEnd(view.Id);
            }
            context.Finish();
        }

        IEnumerable<ElementId> MaterialsOf(Element element)
        {
            // Materials come only from the layers of the type's compound structure. Any other
            // element reports the single invalid id, which MaterialNode turns into grey with no
            // transparency, whereas Revit reports the material of the geometry it sends.
            var structure = (document.GetElement(element.GetTypeId()) as HostObjAttributes)?.GetCompoundStructure();
            if (structure == null) return new[] { ElementId.InvalidElementId };
            return structure.GetLayers().Select(l => l.MaterialId).Distinct();
        }

        public void Dispose() { }
    }

    public class IFCExportOptions
    {
        internal readonly Dictionary<string, string> options = new Dictionary<string, string>();
        public ElementId FilterViewId { get; set; } = ElementId.InvalidElementId;
        public bool ExportBaseQuantities { get; set; }
        /// <summary>
        /// In this stub the version is a plain string, written unchanged into the FILE_SCHEMA line,
        /// while Revit's FileVersion is an IFCVersion enumeration value.
        /// </summary>
        public string FileVersion { get; set; } = "IFC2x3CV2";
        public void AddOption(string name, string value) => options[name] = value;
    }

    public partial class Document
    {
        /// <summary>Writes the model's drawn elements as a plain IFC-like text to folder/name.ifc.</summary>
        public bool Export(string folder, string name, IFCExportOptions options)
        {
            RequireModifiable();
            var text = new StringBuilder();
            text.AppendLine("ISO-10303-21;");
            text.AppendLine("HEADER;");
            text.AppendLine($"FILE_NAME('{name}.ifc','{DateTime.UtcNow:yyyy-MM-ddTHH:mm:ss}',('Revit stand-in'));");
            text.AppendLine($"FILE_SCHEMA(('{options.FileVersion}'));");
            foreach (var option in options.options)
                text.AppendLine($"/* {option.Key}={option.Value} */");
            text.AppendLine("ENDSEC;");
            text.AppendLine("DATA;");
            var shown = options.FilterViewId != ElementId.InvalidElementId && GetElement(options.FilterViewId) is View
                ? new FilteredElementCollector(this, options.FilterViewId).ToList()
                : elements.Values.Where(e => e.IsModelInstance).ToList();
            foreach (var element in shown)
            {
                var type = GetElement(element.GetTypeId());
                text.AppendLine($"#{element.Id.Value}=IFC{element.Category?.Name.ToUpperInvariant().Replace(" ", "")}('{element.UniqueId}','{type?.Name}');");
                if (options.ExportBaseQuantities)
                    foreach (var p in element.GetOrderedParameters().Where(p => p.HasValue && p.IsReadOnly))
                        text.AppendLine($"/* {p.Definition.Name}={p.AsValueString()} */");
            }
            text.AppendLine("ENDSEC;");
            text.AppendLine("END-ISO-10303-21;");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name + ".ifc"), text.ToString());
            return true;
        }
    }
}
