/*
 * Tests MYCConfigInstances and the MYCData message types. Four shared rows with overlapping keys,
 * machines, types and Enabled flags let each Search call be traced row by row. Every message type
 * goes through a JSON round trip to show that no serialized value is lost.
 */
using MYCCommon;
using MYCData;
using Newtonsoft.Json;

namespace MYCTests;

public class ConfigInstancesTests
{
    /// <summary>
    /// Every test shares these rows and adds the same objects, so expected results compare by
    /// reference and follow insertion order A, B, C, D.
    /// </summary>
    private static readonly MYCConfigInstanceRow A = Row("k1", "m1", ServiceType.MYCS, true);
    private static readonly MYCConfigInstanceRow B = Row("k1", "m1", ServiceType.MYCC, false);
    private static readonly MYCConfigInstanceRow C = Row("k2", "m2", ServiceType.MYCBoth, true);
    private static readonly MYCConfigInstanceRow D = Row("k2", "m1", ServiceType.MYCBoth, true);

    private static MYCConfigInstanceRow Row(string regKey, string machine, ServiceType type, bool enabled) =>
        new() { InstanceId = Guid.NewGuid(), RegKey = regKey, UniqueMachineID = machine, ServiceType = type, Enabled = enabled };

    private static MYCConfigInstances Instances()
    {
        var instances = new MYCConfigInstances();
        foreach (var row in new[] { A, B, C, D }) instances.Add(row);
        return instances;
    }

    [Fact]
    public void AddAndRemoveChangeTheRowsAndSetIsDirty()
    {
        var instances = new MYCConfigInstances();
        Assert.False(instances.IsDirty);
        instances.Add(A);
        instances.Add(B);
        Assert.Equal(2, instances.Count);
        Assert.True(instances.IsDirty);

        instances.IsDirty = false;
        Assert.True(instances.Remove(A.InstanceId));
        Assert.Equal(new[] { B }, instances._instances);
        Assert.True(instances.IsDirty);

        instances.IsDirty = false;
        // Removing an unknown id returns false and leaves the count at 1, yet it still sets
        // IsDirty.
        Assert.False(instances.Remove(Guid.NewGuid()));
        Assert.Equal(1, instances.Count);
        Assert.True(instances.IsDirty);
    }

    [Fact]
    public void SearchByFiltersCombinesThemAndTakesMYCBothAsAnyType()
    {
        var instances = Instances();
        Assert.Equal(new[] { A }, instances.Search("k1", "m1", ServiceType.MYCS, true));
        // An empty or null key and machine and a null type turn those filters off, so Enabled
        // false alone picks out B.
        Assert.Equal(new[] { B }, instances.Search("", null!, null, false));
        // With MYCBoth as the requested type, every type matches, so the MYCS row A is kept and
        // only the disabled row B drops out.
        Assert.Equal(new[] { A, C, D }, instances.Search(null!, "", ServiceType.MYCBoth, true));
        // D matches key k2 and machine m1, but it is enabled, so the false filter leaves nothing.
        Assert.Empty(instances.Search("k2", "m1", ServiceType.MYCC, false));
    }

    [Fact]
    public void SearchByMachineTakesMYCBothRowsForAnyType()
    {
        var instances = Instances();
        // Here MYCBoth rows match any requested type, so D joins the MYCC row B while the MYCS row
        // A is dropped.
        Assert.Equal(new[] { B, D }, instances.Search("m1", ServiceType.MYCC));
        // Asking for MYCBoth matches only MYCBoth rows, unlike in the filter search above.
        Assert.Equal(new[] { D }, instances.Search("m1", ServiceType.MYCBoth));
        // This overload does not check Enabled, so the disabled row B comes back with the other m1
        // rows.
        Assert.Equal(new[] { A, B, D }, instances.Search("m1", null));
        // A null machine matches no row, because the machine is not an optional filter in this
        // overload.
        Assert.Empty(instances.Search(null!, null));
    }
}

public class ContractTests
{
    [Fact]
    public void MessagesKeepTheirValuesAsJson()
    {
        var time = new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Utc);
        var row = new MYCConfigInstanceRow { InstanceId = Guid.NewGuid(), RegKey = "k", UniqueMachineID = "m", ServiceType = ServiceType.MYCC, Enabled = true };
        object[] messages =
        {
            new cRegister_S { UniqueMachineID = "m", Role = ServiceType.MYCBoth, EndPointCommon = new[] { "e1", "e2" }, Key = "k", ClientTimeStamp = time },
            new cRegister_R { ClientTimeStamp = time, ServerTimeStamp = time.AddSeconds(1), ReqStatus = "OK", RenewalTime = time.AddDays(1) },
            new cLogin_S { UserID = "u", OrgID = "o", PasswordToken = "p", ClientTimeStamp = time },
            new cLogin_R { ClientTimeStamp = time, ServerTimeStamp = time, ReqStatus = "OK", Key = "k" },
            new cGetMYCx_S { Key = "k", Role = ServiceType.MYCS, ClientTimeStamp = time },
            new cGetMYCx_R { ClientTimeStamp = time, ReqStatus = "OK", Machines = new[] { row }, Elapsed = TimeSpan.FromMilliseconds(12), ReqPayload = "{}", MachineName = "host" },
            new cEnabled_S { UniqueMachineID = "m", Role = ServiceType.MYCC, Key = "k", Enable = true, ClientTimeStamp = time },
            new cEnabled_R { ClientTimeStamp = time, ReqStatus = "OK", MachineRecordsAffected = 3 },
            new MYCConnsTelInit { ConfigKey = "k", Datetime = time, MYCSEndpoint = "s", MYCCEndpoint = "c", Machinename = "host", Pid = 42 },
            new MYCConnsTelUpdate { ConfigKey = "k", Datetime = time, Machinename = "host", Pid = 42, Sequencenum = 2, Numconnects = 5, NumerrconnsclosedfromSP = 1 },
            new MYCConnsTelShutdown { ConfigKey = "k", Datetime = time, MYCSEndpoint = "s", Pid = 42 },
            new CrashReport("2026-12-13T10:00:00Z", "NullReferenceException", "at X.Y()",
                new AssemblyVersions("1.2.3.0", "1.2.3+abc", "pdb-id", time), "Linux", new List<string> { "MYCCommon" }, "X.cs", 17),
            new MYCConfigTemp { MYCGatewayDomain1 = "gw", MYCGatewayPort1 = 443, MYCConnsDomain1 = "conns", MYCConnsPort1 = 9443 },
            new ProcessMaxes { MaxPrivateBytes = 1L << 33, MaxWorkingSet = 1L << 30, MaxProcessorTm = TimeSpan.FromSeconds(3), MaxUserProcTm = TimeSpan.FromSeconds(2) },
            new DiagReport { OrgID = "o", OriginatingComponent = "MYCC", DataStructureName = "Conns", Payload = "{}" },
        };
        foreach (var message in messages)
        {
            string json = JsonConvert.SerializeObject(message);
            // Each message is read back into its own runtime type and written again. Equal text
            // means every serialized member survived, including the values CrashReport takes as
            // constructor arguments.
            Assert.Equal(json, JsonConvert.SerializeObject(JsonConvert.DeserializeObject(json, message.GetType())));
        }
        // The round trip alone would still pass if a member were renamed or left out, so the exact
        // name and numeric value of cEnabled_R's count are checked as well.
        Assert.Contains("\"MachineRecordsAffected\":3", JsonConvert.SerializeObject(messages[7]));
    }
}
