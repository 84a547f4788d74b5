/*
 * Holds the text labels of product parameters as string fields. They cover density, end-of-life
 * shares, recycled and renewable content, fixed geometric quantities, lifetime and life-cycle
 * impact indicators. The fields are public instance fields rather than constants, so each instance
 * carries its own copies and any caller can reassign them.
 */
namespace GalreRo.Export.CustomGeometryExport
{
    public class ProductParameterStorage : Interfaces.IParameterStorage
    {
        public string DENSITY = "Density";
        public string GWP = "GWP";

        /// <summary>
        /// Labels for recyclability, end-of-life routes and the origin of material content, each
        /// given as a spaced, title-cased phrase.
        /// </summary>
        public string RECYCLABILITY = "Recyclability";
        public string SURCHARGE_FACTOR = "Surcharge Factor";
        public string DOWNCYCLING = "Downcycling";
        public string INCINERATIOM = "Incineration";
        public string LANDFILL = "Landfill";
        public string REUSED = "Reused";
        public string RECYCLED_POST_C = "Recycled (post consumer)";
        public string RECYCLED_PRE_C = "Recycled (pre consumer)";
        public string NON_RAPID_RENEW_NOT_SUS = "Non-Rapid Renewables Not Sustainably Produced";
        public string NON_RAPID_RENEW_SUS = "Non-Rapid Renewables Sustainably Produced";
        public string RAPID_RENEW_NOT_SUS = "Rapid Renewables Not Sustainably Produced";
        public string RAPID_RENEW_SUS = "Rapid Renewables Sustainably Produced";
        public string REFERENCE_UNIT = "Reference Unit";
        public string MATERIAL_HEALTH_RATINGT = "Material Health Rating";
        public string CONNECTOR_SCORE = "Connector Score";
        /// <summary>
        /// Labels for fixed or per-unit quantities of geometry and mass, such as thickness,
        /// grammage, area, volume and mass.
        /// </summary>
        public string FIXED_THICKNESS = "Fixed Thickness";
        public string GRAMMAGE = "Grammage";
        public string FIXED_INTERSECTION_AREA = "Fixed Intersection Area";
        public string MASS_PER_METER = "Mass per Meter";
        public string FIXED_VOLUME = "Fixed Volume";
        public string FIXED_MASS = "Fixed Mass";
        public string MATERIAL_LIFETIME = "Material Lifetime";
        public string RECYCLED_CONTENT = "Recycled Content";
        /// <summary>
        /// Indicator labels put their scope in parentheses, so one indicator can have several
        /// fields: GWP appears for A1-A3, QNG and D.
        /// </summary>
        public string GWP_FOSSIL_A1_A3 = "GWP Fossil(A1-A3)";
        public string GWP_TOTAL_QNG = "GWP Total(QNG)";
        public string GWP_TOTAL_A1_A3_C3_C4 = "GWP Total(A1-A3, C3, C4)";
        public string GWP_TOTAL_D = "GWP Total(D)";
        public string GWP_QNG = "GWP(QNG)";
        public string PENRT_QNG = "PENRT(QNG)";
        public string PENRT_A1_A3_C3_C4 = "PENRT(A1-A3, C3, C4)";
        public string AP_A1_A3_C3_C4 = "AP(A1-A3, C3, C4)";
        public string EP_A1_A3_C3_C4 = "EP(A1-A3, C3, C4)";
        public string POCP_A1_A3_C3_C4 = "POCP(A1-A3, C3, C4)";

        /// <summary>
        /// Unlike every other label here, this one is a single lowercase word.
        /// </summary>
        public string ID_BIM = "id";

    }

}
