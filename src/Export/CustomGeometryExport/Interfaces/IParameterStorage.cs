namespace GalreRo.Export.CustomGeometryExport.Interfaces
{
    /// <summary>
    /// Holds, as public string fields, the names of the hard-coded attributes that are set on the drawn products.
    /// </summary>
    public interface IParameterStorage
    {
    }
}
