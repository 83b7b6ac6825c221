using System;

namespace Lorvirix.Platform
{
    internal interface ILicenseCodeUser
    {
        string CityName { get; }
        string ContactFirstName { get; }
        string ContactLastName { get; }
        string CompanyName { get; }
        string CountryName { get; }
        string Email { get; }
        string FirstName { get; }
        string LastName { get; }
        string RetailerName { get; }
        string SerialNumber { get; }
        string StreetName { get; }
        string StreetNumber { get; }
        DateTime? SupportExpiryDate { get; }
        bool UseNoBranding { get; }
        int Volume { get; }
        string ZipCode { get; }
    }

    internal interface ILicenseObject
    {
        int Features { get; }
        DateTime DateExpires { get; }
        DateTime DateGenerated { get; }
        DateTime DateLastUsed { get; }
        long ID { get; }
        byte[] MachineCode { get; }
        short MaxInstances { get; }
        short MaxUsageDays { get; }
        short RemainingUsageDays { get; }
    }

    internal interface ILicenseCodeObject
    {
        short CurrentInstances { get; }
        short CurrentRuntime { get; }
        short CurrentUniqueUsageDays { get; }
        short CurrentUsageDays { get; }
        bool DetectDateRollback { get; }
        bool DisallowInRemoteSession { get; }
        bool EnableAntiDebuggerProtection { get; }
        bool EnableTamperChecking { get; }
        bool HasDateExpires { get; }
        bool HasMachineCode { get; }
        bool HasMaxActivations { get; }
        bool HasMaxCumulativeRuntime { get; }
        bool HasMaxExecutions { get; }
        bool HasMaxInstances { get; }
        bool HasMaxRuntime { get; }
        bool HasMaxUniqueUsageDays { get; }
        bool HasMaxUsageDays { get; }
        bool HasNumberOfUsers { get; }
        bool HasSeparateRuntimeLicense { get; }
        bool HasUserData { get; }
        string LicenseCode { get; }
        string MachineCodeAsString { get; }
        short MaxActivations { get; }
        short MaxCumulativeRuntime { get; }
        short MaxExecutions { get; }
        short MaxRuntime { get; }
        short MaxUniqueUsageDays { get; }
        short NumberOfUsers { get; }
        short RemainingCumulativeRuntime { get; }
        short RemainingExecutions { get; }
        short RemainingInstances { get; }
        short RemainingRuntime { get; }
        short RemainingUniqueUsageDays { get; }
        string UserData { get; }
        bool ValidAtDesignTime { get; }
        string ValidationKey { get; }
        bool ValidAtRunTime { get; }
        string GetLocalMachineCodeAsString();
    }
}
