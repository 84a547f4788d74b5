/*
 * Maps the free-text type of an imported attribute to a Revit spec type identifier, falling back
 * to text for anything it does not recognise, so every call yields a usable spec.
 */
using Autodesk.Revit.DB;
using GalreRo.Models;
using GalreRo.SharedParameterManager.Interfaces;

namespace GalreRo.SharedParameterManager
{
    public class ParameterTypeParser : IParameterTypeParser
    {
        public ParameterTypeParser()
        {

        }
        /// <summary>
        /// Converts the type of an attribute to a  Autodesk.Revit.DB.ForgeTypeId.
        /// </summary>
        /// <param name="attribute">Attribute holding the string representation of a Revit Parameter Type </param>
        public ForgeTypeId GetForgeTypeId(Attributes attribute)
        {

            // Every branch of the switch below assigns a spec, so this null is never what gets
            // returned.
            ForgeTypeId parameterType = null;

            // Upper-casing makes the match case-insensitive, so "length" and "Length" both reach
            // the LENGTH case.
            switch (attribute.type.ToUpper())
            {
                case "LENGTH":
                    parameterType = SpecTypeId.Length;
                    break;
                case "AREA":
                    parameterType = SpecTypeId.Area;
                    break;
                case "VOLUME":
                    parameterType = SpecTypeId.Volume;
                    break;
                case "ANGLE":
                    parameterType = SpecTypeId.Angle;
                    break;
                case "SLOPE":
                    parameterType = SpecTypeId.Slope;
                    break;
                case "CURRENCY":
                    parameterType = SpecTypeId.Currency;
                    break;
                case "MASS_DENSITY":
                    parameterType = SpecTypeId.MassDensity;
                    break;
                case "TEXT":
                    parameterType = SpecTypeId.String.Text;
                    break;
                case "URL":
                    parameterType = SpecTypeId.String.Url;
                    break;
                // The spaced label "FILE UPLOAD" has no file spec of its own and is stored as
                // plain text.
                case "FILE UPLOAD":
                    parameterType = SpecTypeId.String.Text;
                    break;
                case "YES_NO":
                    parameterType = SpecTypeId.Boolean.YesNo;
                    break;
                // Any other label, such as "NUMBER", becomes a text parameter instead of failing.
                default:
                    parameterType = SpecTypeId.String.Text;
                    break;

            }

            return parameterType;
        }

    }
}
