// Stand-in for the IFC exporter's UI types (BIM.IFC.Export.UI, part of Revit's IFC exporter):
// export configurations that fill IFCExportOptions.
// Written from the add-in's callers and the public API reference; not Autodesk's code.
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace BIM.IFC.Export.UI
{
    public class IFCExportConfiguration
    {
        public string Name { get; set; } = "<In-Session Setup>";
        public string IFCVersion { get; set; } = "IFC2x3CV2";
        public bool ExportBaseQuantities { get; set; }
        public bool ExportUserDefinedPsets { get; set; }
        public bool ExportMaterialPsets { get; set; }
        public bool ExportInternalRevitPropertySets { get; set; }
        public bool ExportIFCCommonPropertySets { get; set; } = true;

        public static IFCExportConfiguration GetInSession() => new IFCExportConfiguration();

        /// <summary>Writes the configuration into the export options for the given view.</summary>
        public void UpdateOptions(IFCExportOptions options, ElementId filterViewId)
        {
            options.FilterViewId = filterViewId;
            options.FileVersion = IFCVersion;
            options.ExportBaseQuantities = ExportBaseQuantities;
            options.AddOption("ExportUserDefinedPsets", ExportUserDefinedPsets.ToString());
            options.AddOption("ExportMaterialPsets", ExportMaterialPsets.ToString());
            options.AddOption("ExportInternalRevitPropertySets", ExportInternalRevitPropertySets.ToString());
            options.AddOption("ExportIFCCommonPropertySets", ExportIFCCommonPropertySets.ToString());
        }
    }

    public class IFCExportConfigurationsMap
    {
        readonly Dictionary<string, IFCExportConfiguration> configurations = new Dictionary<string, IFCExportConfiguration>();

        public IEnumerable<IFCExportConfiguration> Values => configurations.Values;

        public void Add(IFCExportConfiguration configuration) => configurations[configuration.Name] = configuration;

        public void AddBuiltInConfigurations()
        {
            Add(new IFCExportConfiguration { Name = "IFC2x3 Coordination View 2.0", IFCVersion = "IFC2x3CV2" });
            Add(new IFCExportConfiguration { Name = "IFC4 Reference View", IFCVersion = "IFC4RV" });
        }

        /// <summary>The stand-in has no saved configurations.</summary>
        public void AddSavedConfigurations() { }
    }
}
