// Uses the two libraries as a caller would, one or two lines a part. Arguments: the gateway's
// domain and port, for the service check.
using MYCCommon;
using MYCData;
using Newtonsoft.Json;

// Config cache: write the endpoint globals, clear them, read them back.
string cachePath = Path.Combine(Path.GetTempPath(), "myc-example.cfg");
MYCGlobals.gMYCGatewayDomain = args[0];
MYCGlobals.gMYCGatewayPort = int.Parse(args[1]);
MYCGlobals.gMYCConnsDomain = "conns.example";
MYCGlobals.gMYCConnsPort = 9443;
MYCGlobals.gMYCConnsEndpoints = "wss://conns.example:9443/ws";
ConfigCacheHelper.WriteConfigCache(cachePath, "cached-key", new DateTime(2026, 12, 1));
MYCGlobals.gMYCGatewayDomain = MYCGlobals.gMYCConnsDomain = MYCGlobals.gMYCConnsEndpoints = null;
string cachedKey = "";
DateTime cachedDate = default;
bool read = ConfigCacheHelper.ReadConfigCache(cachePath, ref cachedKey, ref cachedDate);
Console.WriteLine($"Config cache read: {read}, key {cachedKey}, date {cachedDate:yyyy-MM-dd}, gateway {MYCGlobals.gMYCGatewayDomain}:{MYCGlobals.gMYCGatewayPort}, " +
                  $"conns {MYCGlobals.gMYCConnsDomain}:{MYCGlobals.gMYCConnsPort}, endpoints {MYCGlobals.gMYCConnsEndpoints}");

// Service check against the gateway named on the command line.
Console.WriteLine($"Service check: {await ConfigCacheHelper.CheckServiceStatus(MYCGlobals.gMYCGatewayDomain!, MYCGlobals.gMYCGatewayPort)}");

// Machine key.
Console.WriteLine($"Machine key: {new KeyGen().GetMachineKey()}");

// Key store.
CredentialManagerMyC.SaveMyCKey("MYCExample", "example-key");
Console.WriteLine($"Stored key: {CredentialManagerMyC.GetMyCKey("MYCExample")}");
CredentialManagerMyC.DeleteMyCKey("MYCExample");
Console.WriteLine($"Stored key after delete: {CredentialManagerMyC.GetMyCKey("MYCExample") ?? "null"}");

// Key generation.
Console.WriteLine($"Generated key: {CredentialManagerMyC.GenerateMyCKey()}");

// Total memory.
Console.WriteLine($"Total physical memory: {MemoryInfo.GetTotalPhysicalMemory()} bytes");

// Deep copy.
var temp = new MYCConfigTemp { MYCGatewayDomain1 = "gw.example", MYCGatewayPort1 = 443 };
var tempCopy = temp.DeepCopy();
temp.MYCGatewayDomain1 = "changed";
Console.WriteLine($"Deep copy keeps: {tempCopy.MYCGatewayDomain1}:{tempCopy.MYCGatewayPort1}");

// Config instances.
var instances = new MYCConfigInstances();
var row = instances.Add(new MYCConfigInstanceRow { InstanceId = Guid.NewGuid(), RegKey = "reg-1", UniqueMachineID = "machine-1", ServiceType = ServiceType.MYCBoth, Enabled = true });
instances.Add(new MYCConfigInstanceRow { InstanceId = Guid.NewGuid(), RegKey = "reg-1", UniqueMachineID = "machine-2", ServiceType = ServiceType.MYCS, Enabled = false });
Console.WriteLine($"Instances: {instances.Count}, enabled for reg-1: {instances.Search("reg-1", "", null, true).Count()}, " +
                  $"MYCC on machine-1: {instances.Search("machine-1", ServiceType.MYCC).Count()}, removed: {instances.Remove(row.InstanceId)}, dirty: {instances.IsDirty}");

// Message contracts, carried as JSON (DeepCopy is a JSON round trip).
var register = new cRegister_S { UniqueMachineID = "machine-1", Role = ServiceType.MYCC, Key = "reg-1", ClientTimeStamp = DateTime.UtcNow };
var crash = new CrashReport(DateTime.UtcNow.ToString("o"), "InvalidOperationException", "at Example.Main()",
    new AssemblyVersions("1.0.0.0", "1.0.0", "example.pdb", new DateTime(2026, 12, 1)), Environment.OSVersion.ToString(), new List<string> { "MYCCommon.dll" }, "Program.cs", 1);
Console.WriteLine($"Register request: {JsonConvert.SerializeObject(register.DeepCopy())}");
Console.WriteLine($"Crash report: {JsonConvert.SerializeObject(crash.DeepCopy())}");
