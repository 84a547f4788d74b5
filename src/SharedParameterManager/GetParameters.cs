/*
 * Returns an element's parameter found by name through Revit's LookupParameter, passing on null
 * when nothing matches.
 */
using Autodesk.Revit.DB;
using GalreRo.SharedParameterManager.Interfaces;

namespace GalreRo.SharedParameterManager
{
    public class GetParameters : IGetParameters
    {
        public GetParameters()
        {
        }

        public Parameter GetParameter(Element el, string ParamName)
        {

            Parameter param = el.LookupParameter(ParamName);
            return param;
        }
    }
}
