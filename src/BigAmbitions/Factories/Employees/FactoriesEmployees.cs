namespace BigAmbitions.Factories.Employees
{
    /// <summary>
    /// This class is used to store the settings for the Factories Employee system, such as defining the min and max number of Factory workers per AI business.
    /// </summary>
    public static class FactoriesEmployees
    {
        /// <summary>
        /// These bounds are only declared here; both ends are inclusive or exclusive depending on
        /// the caller, which this class does not decide.
        /// </summary>
        public const int MinFactoryWorkersPerAiBusiness = 6;
        public const int MaxFactoryWorkersPerAiBusiness = 24;
        
        /// <summary>
        /// If true, then some factory workstations require employees to produce items.
        /// </summary>
        public static bool requireEmployees = true;
    }
}
