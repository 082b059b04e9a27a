using System;
using System.Collections.Generic;
using System.Linq;

namespace MYCData {
    public class MYCConfigTemp
    {
        public string? MYCGatewayDomain1 { get; set; }
        public int MYCGatewayPort1 { get; set; }
        public string? MYCConnsDomain1 { get; set; }
        public int MYCConnsPort1 { get; set; }
    }

    public class ProcessMaxes
    {
        public long MaxPrivateBytes { get; set; }
        public long MaxWorkingSet { get; set; }
        public TimeSpan MaxProcessorTm { get; set; }
        public TimeSpan MaxUserProcTm { get; set; }
    }

    public class DiagReport
    {
        public string? OrgID { get; set; }
        public string? OriginatingComponent { get; set; }
        public string? DataStructureName { get; set; }
        public string? Payload { get; set; }
    }


    /// <summary>
    /// Has the same identifying fields as MYCConnsTelInit and MYCConnsTelShutdown, plus integer
    /// counters that start at zero.
    /// </summary>
    public class MYCConnsTelUpdate
    {
        [TelObfuscateField]
        public string? ConfigKey { get; set; }
        public DateTime? Datetime { get; set; }
        public string? MYCSEndpoint { get; set; }
        public string? MYCCEndpoint { get; set; }
        [TelObfuscateField]
        public string? Machinename { get; set; }
        public int Pid { get; set; }
        public int Sequencenum { get; set; }
        public int Numconnects { get; set; }
        public int Numunusablesockets { get; set; }
        public int Numsocketsclosedoraborted { get; set; }
        public int Numworkrequests { get; set; }
        public int Numworkcancels { get; set; }
        public int Numaliverequests { get; set; }
        public int Numbinaryrequests { get; set; }
        public int Numerrwebsockwentaway { get; set; }
        public int Numerrnorecinhashtable { get; set; }
        public int NumerrrequestprocessingtoSP { get; set; }
        public int NumerrconnsclosedfromSP { get; set; }
   }

    public class MYCConnsTelInit
    {
        [TelObfuscateField]
        public string? ConfigKey { get; set; }
        public DateTime? Datetime { get; set; }
        public string? MYCSEndpoint { get; set; }
        public string? MYCCEndpoint { get; set; }
        [TelObfuscateField]
        public string? Machinename { get; set; }
        public int Pid { get; set; }
    }

    public class MYCConnsTelShutdown
    {
        [TelObfuscateField]
        public string? ConfigKey { get; set; }
        public DateTime? Datetime { get; set; }
        public string? MYCSEndpoint { get; set; }
        public string? MYCCEndpoint { get; set; }
        [TelObfuscateField]
        public string? Machinename { get; set; }
        public int Pid { get; set; }
    }

    [Serializable]
    public class MYCConfigInstances {
        /// <summary>
        /// Add and Remove set this flag, but nothing in this class clears it.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Public field, so code that changes the list directly bypasses IsDirty.
        /// </summary>
        public List<MYCConfigInstanceRow> _instances = new List<MYCConfigInstanceRow>();

        public MYCConfigInstanceRow Add(MYCConfigInstanceRow instance) {
            this._instances.Add(instance);
            IsDirty = true;
            return instance;
        }

        /// <summary>
        /// Sets IsDirty even when nothing matches. Every row with the given id is removed, and true
        /// means at least one row was removed.
        /// </summary>
        public bool Remove(Guid instanceId) {
            IsDirty = true;
            return this._instances.RemoveAll(i => i.InstanceId == instanceId) > 0;
        }

        /// <summary>
        /// Each argument narrows the result only when given: null or empty strings, a null
        /// serviceType and a null enabled are ignored, and MYCBoth as the argument means any type.
        /// For example, Search(null, "M1", ServiceType.MYCBoth, true) returns all enabled rows for
        /// M1. The query is deferred over the live list, so changing the list while enumerating
        /// throws.
        /// </summary>
        public IEnumerable<MYCConfigInstanceRow> Search(string regKey, string UniqueMachineID, ServiceType? serviceType, bool? enabled = null) {
            IQueryable<MYCConfigInstanceRow> query = this._instances.AsQueryable();

            if (!string.IsNullOrEmpty(regKey)) {
                query = query.Where(i => i.RegKey == regKey);
            }

            if (!string.IsNullOrEmpty(UniqueMachineID))
            {
                query = query.Where(i => i.UniqueMachineID == UniqueMachineID);
            }


            if (serviceType.HasValue && serviceType.Value != ServiceType.MYCBoth) {
                query = query.Where(i => i.ServiceType == serviceType.Value);
            }

            if (enabled.HasValue) {
                query = query.Where(i => i.Enabled == enabled.Value);
            }

            return query;
        }

        /// <summary>
        /// Machine id is always compared, even when null. A row typed MYCBoth matches any requested
        /// type; other rows match only the requested type, or any type when serviceType is null. So
        /// requesting type X for M1 returns M1's X rows and MYCBoth rows, while passing MYCBoth
        /// returns only rows typed MYCBoth.
        /// </summary>
        public IEnumerable<MYCConfigInstanceRow> Search(string uniqueMachineId, ServiceType? serviceType)
{
                return this._instances.Where(x =>
                {
                    if (x.UniqueMachineID == uniqueMachineId)
                        {
                        // Return all rows that match the machine name ignoring the service type 
                        // if the service type on the row is equal to ServiceType.Both
                        if (x.ServiceType == ServiceType.MYCBoth)
                            return true;

                        // If it isn't ServiceType.Both, then return all rows that match the machine name and the service type
                        if (serviceType.HasValue)
                            return x.ServiceType == serviceType.Value;
                        else
                            return true;
                        }
                    else
                    { 
                        return false; 
                    }
                });
            }

        public int Count => _instances.Count;
    }

    #region Server Requests and Responses

    /// <summary>
    /// Members marked required must be set in every object initializer or the code does not
    /// compile.
    /// </summary>
    public class cRegister_S
    {
        [TelObfuscateField]
        public required string UniqueMachineID { get; set; }
        
        [TelObfuscateField]
        public ServiceType Role { get; set; }

        [TelObfuscateField]
        public string[]? EndPointCommon { get; set; }
   
        [TelObfuscateField]
        public required string Key { get; set; }
        public DateTime ClientTimeStamp { get; set; }
    }

    public class cRegister_R
    {
        public DateTime ClientTimeStamp { get; set; }
        public DateTime ServerTimeStamp { get; set; }
        public string? ReqStatus { get; set; }
        public DateTime RenewalTime { get; set; }
    }

    public class cLogin_S
    {
        [TelObfuscateField]
        public required string UserID { get; set; }
        
        [TelObfuscateField]
        public string? OrgID { get; set; }
        
        [TelObfuscateField]
        public required string PasswordToken { get; set; }
        public DateTime ClientTimeStamp { get; set; }
    }

    public class cLogin_R {
        public DateTime ClientTimeStamp { get; set; }
        public DateTime ServerTimeStamp { get; set; }
        public string? ReqStatus { get; set; }
        public string? Key { get; set; }
    }

    public class cGetMYCx_S
    {
        [TelObfuscateField]
        public required string Key { get; set; }
        
        [TelObfuscateField]
        public required ServiceType Role { get; set; }
        
        public DateTime ClientTimeStamp { get; set; }
    }

    public class cGetMYCx_R
    {
        public DateTime ClientTimeStamp { get; set; }
        public DateTime ServerTimeStamp { get; set; }
        public string? ReqStatus { get; set; }

        [TelObfuscateField]
        public MYCConfigInstanceRow[]? Machines { get; set; }
        public TimeSpan Elapsed { get; set; }
            
        public string? ReqPayload { get; set; }
        [TelObfuscateField]
        public string? MachineName { get; set; }
            
    }

    public class cEnabled_S
    {
        [TelObfuscateField]
        public string? UniqueMachineID { get; set; }
       
        [TelObfuscateField]
        public ServiceType Role { get; set; }

        [TelObfuscateField]
        public string? Key { get; set; }
        
        public bool Enable { get; set; }
        public DateTime ClientTimeStamp { get; set; }
    }

    public class cEnabled_R
    {
        public DateTime ClientTimeStamp { get; set; }
        public DateTime ServerTimeStamp { get; set; }
        public string? ReqStatus { get; set; }
        public int MachineRecordsAffected { get; set; }
    }

    /// <summary>
    /// Represents a crash report with details about the exception, environment, and assembly information.
    /// </summary>
    public class CrashReport
    {
        /// <summary>
        /// Stores the arguments as given; LoadedModules keeps the caller's list, so later changes
        /// to that list show in the report.
        /// </summary>
        public CrashReport(string timestamp, string exception, string stackTrace, AssemblyVersions assemblyVersions, string environment, List<string> loadedModules, string sourceFile, int lineNumber)
        {
            Timestamp = timestamp;
            Exception = exception;
            StackTrace = stackTrace;
            AssemblyVersions = assemblyVersions;
            Environment = environment;
            LoadedModules = loadedModules;
            SourceFile = sourceFile;
            LineNumber = lineNumber;
        }

        // Getters for properties
        public string Timestamp { get; }
        public string Exception { get;  }
        public string StackTrace { get; }
        public AssemblyVersions AssemblyVersions { get; }
        public string Environment { get; }
        public List<string> LoadedModules { get; }

        public string SourceFile { get; }
        public int LineNumber { get; }

}
    public class AssemblyVersions
    {
        /// <summary>
        /// BuildDate is kept as text: null becomes "N/A", and any other value uses
        /// DateTime.ToString() in the current culture, so its format depends on the machine's
        /// locale.
        /// </summary>
        public AssemblyVersions(string assembly, string informational, string pdb, DateTime? buildDate)
        {
            Assembly = assembly;
            Informational = informational;
            Pdb = pdb;
            BuildDate = buildDate?.ToString() ?? "N/A";
        }

        // Getters for properties
        public string Assembly { get; }
        public string Informational { get; }
        public string Pdb { get; }
        public string BuildDate { get; }

    }

    #endregion
}
