using System;

namespace MYCData {
    /// <summary>
    /// The service endpoints in use, shared by the whole process. ConfigCacheHelper writes and
    /// restores them.
    /// </summary>
    public static class MYCGlobals
    {
        public static string? gMYCGatewayDomain;
        public static int gMYCGatewayPort;
        public static string? gMYCConnsDomain;
        public static int gMYCConnsPort;
        public static string? gMYCConnsEndpoints;
    }

    /// <summary>
    /// The role of a machine: the MYCS or the MYCC endpoint, or both.
    /// </summary>
    public enum ServiceType
    {
        MYCS,
        MYCC,
        MYCBoth
    }

    [Serializable]
    public class MYCConfigInstanceRow
    {
        public Guid InstanceId { get; set; }
        public string? RegKey { get; set; }
        public string? UniqueMachineID { get; set; }
        public ServiceType ServiceType { get; set; }
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// Marks a property whose value is to be hidden in telemetry.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TelObfuscateFieldAttribute : Attribute
    {
    }
}
