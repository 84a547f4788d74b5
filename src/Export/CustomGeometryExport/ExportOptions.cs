namespace GalreRo.Export.CustomGeometryExport
{
    /// <summary>
    /// The options of a custom export of a 3D view through <see cref="CustomExportContext"/>.
    /// </summary>
    public class ExportOptions
    {
    }
}
