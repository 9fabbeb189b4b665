namespace AlleTia.Core
{
    /// <summary>
    /// These are constants only. Because they are const, their values are compiled into every
    /// assembly that uses them.
    /// </summary>
    class ProductInfo
    {
        public const string AssemblyCompany = "Zentelix";
        public const string AssemblyCopyright = "© ИП Иванов П.Н., 2016. Все права защищены.";

        public const string SatelliteContractVersion = "6.8.0.0";
    }
}
