/*
 * Tests the MYCCommon helpers on a real Linux machine: the config cache round trip through a temp
 * file and MYCGlobals, the gateway liveness call, the machine key, the per-application key store,
 * key generation, total memory and deep copy. Several tests read /etc/machine-id and /proc/meminfo
 * directly. The gateway test needs a server already listening on GATEWAY_PORT.
 */
using System.Net.Sockets;
using System.Security.Cryptography;
using MYCCommon;
using MYCData;

namespace MYCTests;

// The tests of one class run one after another, so only these touch MYCGlobals.
public class ConfigCacheTests
{
    private static string TempFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cfg");

    [Fact]
    public void WrittenCacheReadsBackKeyDateAndEndpoints()
    {
        string path = TempFile();
        var date = new DateTime(2026, 12, 1, 8, 30, 0);
        MYCGlobals.gMYCGatewayDomain = "gw.example";
        MYCGlobals.gMYCGatewayPort = 8443;
        MYCGlobals.gMYCConnsDomain = "conns.example";
        MYCGlobals.gMYCConnsPort = 9443;
        MYCGlobals.gMYCConnsEndpoints = "a;b";
        ConfigCacheHelper.WriteConfigCache(path, "the-key", date);
        // Clearing the globals before the read proves that the values asserted below come from the
        // file and not from the assignments above.
        MYCGlobals.gMYCGatewayDomain = MYCGlobals.gMYCConnsDomain = MYCGlobals.gMYCConnsEndpoints = null;
        MYCGlobals.gMYCGatewayPort = MYCGlobals.gMYCConnsPort = 0;

        string key = null!;
        DateTime readDate = default;
        Assert.True(ConfigCacheHelper.ReadConfigCache(path, ref key, ref readDate));
        File.Delete(path);

        // The 08:30 time of day shows that the cache keeps the full DateTime, not only the date.
        Assert.Equal(("the-key", date), (key, readDate));
        Assert.Equal(("gw.example", 8443, "conns.example", 9443, "a;b"),
            (MYCGlobals.gMYCGatewayDomain, MYCGlobals.gMYCGatewayPort, MYCGlobals.gMYCConnsDomain,
             MYCGlobals.gMYCConnsPort, MYCGlobals.gMYCConnsEndpoints));
    }

    [Fact]
    public void MissingOrUndecryptableFileReadsAsFalse()
    {
        string path = TempFile();
        string key = "unchanged";
        DateTime date = default;
        Assert.False(ConfigCacheHelper.ReadConfigCache(path, ref key, ref date));

        // 128 random bytes make an unreadable cache file, and the read must report false instead
        // of throwing.
        File.WriteAllBytes(path, RandomNumberGenerator.GetBytes(128));
        Assert.False(ConfigCacheHelper.ReadConfigCache(path, ref key, ref date));
        File.Delete(path);
        Assert.Equal("unchanged", key);
    }
}

public class ServiceCheckTests
{
    [Fact]
    public async Task GatewayAnswersOk()
    {
        // Whoever starts the server that answers GET /api/Alive with OK sets this variable,
        // because the test cannot pick that port itself.
        int port = int.Parse(Environment.GetEnvironmentVariable("GATEWAY_PORT")
            ?? throw new InvalidOperationException("GATEWAY_PORT is not set: run the tests by the README's command"));
        Assert.True(await ConfigCacheHelper.CheckServiceStatus("localhost", port));
    }

    [Fact]
    public async Task NothingListeningThrows()
    {
        // Binding port 0 lets the OS pick a free loopback port, and stopping the listener leaves
        // nothing on it, so the refused connection surfaces as HttpRequestException.
        var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        await Assert.ThrowsAsync<HttpRequestException>(() => ConfigCacheHelper.CheckServiceStatus("localhost", port));
    }
}

public class KeyTests
{
    [Fact]
    public void MachineKeyIsTheHashOfTheMachineGuid()
    {
        string key = new KeyGen().GetMachineKey();
        Assert.Equal(key, new KeyGen().GetMachineKey());
        // The hash covers Guid.ToByteArray, whose first three groups are little-endian, so it is
        // not the hash of the hex digits as they are written in /etc/machine-id.
        var guid = Guid.Parse(File.ReadAllText("/etc/machine-id").Trim());
        Assert.Equal(SHA256.HashData(guid.ToByteArray()), Convert.FromBase64String(key));
    }

    [Fact]
    public void KeyStoreKeepsOneEncryptedKeyPerApplication()
    {
        string app = "test-" + Guid.NewGuid(), other = app + "-other";
        Assert.Null(CredentialManagerMyC.GetMyCKey(app));

        CredentialManagerMyC.SaveMyCKey(app, "first-key");
        CredentialManagerMyC.SaveMyCKey(other, "second-key");
        // Each application name gets its own .sec file under local application data, and the next
        // line shows that the key is not stored there as plain text.
        string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), app + ".sec");
        Assert.DoesNotContain("first-key", File.ReadAllText(file));
        Assert.Equal("first-key", CredentialManagerMyC.GetMyCKey(app));
        Assert.Equal("second-key", CredentialManagerMyC.GetMyCKey(other));

        CredentialManagerMyC.DeleteMyCKey(app);
        CredentialManagerMyC.DeleteMyCKey(other);
        Assert.Null(CredentialManagerMyC.GetMyCKey(app));
    }

    [Fact]
    public void GeneratedKeyIsRandomBase64AndNeedsAPositiveLength()
    {
        string key = CredentialManagerMyC.GenerateMyCKey();
        // With no argument, 32 random bytes are drawn, giving a 44-character Base64 string. A
        // length of 16 gives 24 characters.
        Assert.Equal(32, Convert.FromBase64String(key).Length);
        Assert.NotEqual(key, CredentialManagerMyC.GenerateMyCKey());
        Assert.Equal(16, Convert.FromBase64String(CredentialManagerMyC.GenerateMyCKey(16)).Length);
        Assert.Throws<ArgumentException>(() => CredentialManagerMyC.GenerateMyCKey(0));
    }
}

public class ObjectTests
{
    [Fact]
    public void TotalMemoryIsThisMachines()
    {
        string line = File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemTotal:"));
        // A line such as "MemTotal:  8000 kB" splits into MemTotal:, 8000 and kB, so the number
        // sits at index 1, and 8000 KiB is 8192000 bytes.
        ulong kib = ulong.Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]);
        Assert.Equal(kib * 1024, MemoryInfo.GetTotalPhysicalMemory());
    }

    [Fact]
    public void DeepCopyIsIndependent()
    {
        var source = new MYCConfigInstances();
        source.Add(new MYCConfigInstanceRow { RegKey = "k1", ServiceType = ServiceType.MYCC });
        var copy = source.DeepCopy();
        source._instances[0].RegKey = "changed";
        // The copy was taken after Add, so it carries IsDirty true. Changing the source row
        // afterwards leaves the copy's row at k1.
        Assert.Equal(("k1", ServiceType.MYCC, true), (copy._instances[0].RegKey, copy._instances[0].ServiceType, copy.IsDirty));
        Assert.Null(((MYCConfigInstances?)null).DeepCopy());
    }
}
