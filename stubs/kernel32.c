/* Stand-in for kernel32.dll's GlobalMemoryStatusEx on Linux, filled from sysinfo(2). The build
   compiles it into kernel32.dll.so, which the runtime loads for DllImport("kernel32.dll"). */
#include <stdint.h>
#include <sys/sysinfo.h>

#pragma pack(push, 1)
typedef struct {
    uint32_t dwLength;
    uint32_t dwMemoryLoad;
    uint64_t ullTotalPhys;
    uint64_t ullAvailPhys;
    uint64_t ullTotalPageFile;
    uint64_t ullAvailPageFile;
    uint64_t ullTotalVirtual;
    uint64_t ullAvailVirtual;
    uint64_t ullAvailExtendedVirtual;
} MEMORYSTATUSEX;
#pragma pack(pop)

int GlobalMemoryStatusEx(MEMORYSTATUSEX *status)
{
    struct sysinfo info;
    if (status == 0 || status->dwLength != sizeof(MEMORYSTATUSEX) || sysinfo(&info) != 0)
        return 0;
    uint64_t unit = info.mem_unit;
    status->ullTotalPhys = (uint64_t)info.totalram * unit;
    status->ullAvailPhys = (uint64_t)info.freeram * unit;
    status->ullTotalPageFile = status->ullTotalPhys + (uint64_t)info.totalswap * unit;
    status->ullAvailPageFile = status->ullAvailPhys + (uint64_t)info.freeswap * unit;
    status->ullTotalVirtual = 0;
    status->ullAvailVirtual = 0;
    status->ullAvailExtendedVirtual = 0;
    status->dwMemoryLoad = status->ullTotalPhys == 0 ? 0
        : (uint32_t)(100 - status->ullAvailPhys * 100 / status->ullTotalPhys);
    return 1;
}
