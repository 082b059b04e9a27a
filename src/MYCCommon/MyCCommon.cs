/*
 * Holds two helpers: a Windows physical-memory query through kernel32's GlobalMemoryStatusEx, and
 * a generic deep copy that round-trips an object through Newtonsoft JSON.
 */
using System;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace MYCCommon;

public static class MemoryInfo
{
    /// <summary>
    /// Field order and sizes follow the native MEMORYSTATUSEX layout; Length must hold the struct
    /// size before the call, which is why GetTotalPhysicalMemory sets it first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct MemoryStatusEx
    {
        public uint Length;
        public uint MemoryLoad;
        public ulong TotalPhysicalMemory;
        public ulong AvailablePhysicalMemory;
        public ulong TotalPageFile;
        public ulong AvailablePageFile;
        public ulong TotalVirtualMemory;
        public ulong AvailableVirtualMemory;
        public ulong AvailableExtendedVirtualMemory;
    }

    [DllImport("kernel32.dll")]
    private static extern bool GlobalMemoryStatusEx(ref MemoryStatusEx lpBuffer);

    public static ulong GetTotalPhysicalMemory()
    {
        var memStatus = new MemoryStatusEx
        {
            Length = (uint)Marshal.SizeOf<MemoryStatusEx>()
        };

        if (!GlobalMemoryStatusEx(ref memStatus))
        {
            throw new InvalidOperationException("Failed to retrieve memory information.");
        }

        return memStatus.TotalPhysicalMemory;
    }
}


public static class ObjectExtensions {
    /// <summary>
    /// Copies only what Newtonsoft serializes, such as public settable members, so other state is
    /// lost; a null reference source comes back as null.
    /// </summary>
    public static T DeepCopy<T>(this T source) {
        // Serialize the source object to JSON and then deserialize it to a new instance
        return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source));
    }
}
