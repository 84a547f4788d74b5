using Autodesk.Revit.DB;
namespace GalreRo.SharedParameterManager
{
    /// <summary>
    /// Interface for getting parameters from a Revit element.
    /// </summary>
    public interface IGetParameters
    {
        /// <summary>
        /// Gets the parameter of a Revit element based on its name.
        /// </summary>
        /// <param name="el">The Revit element.</param>
        /// <param name="ParamName">The name of the parameter.</param>
        /// <returns>The Revit parameter.</returns>
        Parameter GetParameter(Element el, string ParamName);
    }
}
