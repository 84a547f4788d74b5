namespace GalreRo.SharedParameterManager
{
    /// <summary>
    /// Holds, as public string fields, the names of the parameters that users may not modify.
    /// </summary>
    public class LockParametersStorage
    {
        /// <summary>
        /// FinOrCreateDefinition reads every public field here by reflection, so a new field locks
        /// that name too.
        /// </summary>
        public string BIM_UUID = Constants.Constants.BIM_UUID;
        public string BIM_UPDATED_AT = Constants.Constants.BIM_UPDATED_AT;
        public string EPEA_ID = Constants.Constants.EPEA_PROPERTIE_ID_NAME;
        public string EPEA_DB_ID = Constants.Constants.EPEA_DB_PROPERTIE_ID_NAME;
    }
}
