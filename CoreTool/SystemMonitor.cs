/*
 * Samples whole-machine CPU load, summed per-process CPU time and physical memory use. The
 * constructor opens a total-processor performance counter and a ComputerInfo. Each getter catches
 * its own errors, logs them to the console and returns zeros instead of throwing. Dispose releases
 * only the counter.
 */
using System;
using System.Diagnostics;
using Microsoft.VisualBasic.Devices;

namespace CoreTool
{
    /// <summary>
    /// 系统监控
    /// </summary>
    public class SystemMonitor : IDisposable
    {
        private PerformanceCounter _cpuCounter;
        private ComputerInfo _computerInfo;

        public SystemMonitor()
        {
            InitCPUCounter();
            _computerInfo = new ComputerInfo();
        }

        private void InitCPUCounter()
        {
            try
            {
                _cpuCounter = new PerformanceCounter(
                    "Processor",
                    "% Processor Time",
                    "_Total",
                    true);
                // The first NextValue of a rate counter returns 0, so this priming read makes the
                // next GetCpuUsage report load measured since this call.
                _cpuCounter.NextValue();
            }
            catch (System.Exception ex)
            {
                Console.WriteLine($"初始化CPU计数器失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 获取CPU使用率
        /// </summary>
        public float GetCpuUsage()
        {
            try
            {
                if (_cpuCounter == null)
                {
                    // When the counter failed to open, each call retries the setup and reports 0
                    // for that call.
                    InitCPUCounter();
                    return 0;
                }
                return _cpuCounter.NextValue();
            }
            catch (System.Exception ex)
            {
                Console.WriteLine($"获取CPU使用率失败: {ex.Message}");
                return 0;
            }
        }

        /// <summary>
        /// 进程CPU时间累计监控
        /// </summary>
        public float GetCpuUsageByProcess()
        {
            try
            {
                // The sum is cumulative time in milliseconds since each process started, not a
                // percentage, so only the difference between two calls shows recent activity.
                float totalProcessTime = 0;
                var processes = Process.GetProcesses();

                foreach (var process in processes)
                {
                    try
                    {
                        totalProcessTime += (float)process.TotalProcessorTime.TotalMilliseconds;
                    }
                    catch (System.Exception)
                    {
                        // 无法访问的进程跳过
                    }
                    finally
                    {
                        // Every Process from GetProcesses is disposed, including those whose time
                        // could not be read.
                        process.Dispose();
                    }
                }

                return totalProcessTime;  // 返回毫秒级的CPU时间
            }
            catch (System.Exception ex)
            {
                Console.WriteLine($"获取CPU使用率失败: {ex.Message}");
                return 0;
            }
        }

        /// <summary>
        /// 获取内存使用情况
        /// </summary>
        public (float Total, float Used, float UsedPercentage) GetMemoryUsage()
        {
            try
            {
                ulong totalPhysicalMemory = _computerInfo.TotalPhysicalMemory;
                ulong availablePhysicalMemory = _computerInfo.AvailablePhysicalMemory;
                ulong usedMemory = totalPhysicalMemory - availablePhysicalMemory;

                // Bytes become GiB through three divisions by 1024: a total of 17179869184 with
                // 4294967296 available gives 16 total, 12 used and 75 percent.
                float totalGB = (float)totalPhysicalMemory / 1024 / 1024 / 1024;
                float usedGB = (float)usedMemory / 1024 / 1024 / 1024;
                float usedPercentage = (float)usedMemory * 100 / totalPhysicalMemory;

                return (totalGB, usedGB, usedPercentage);
            }
            catch (System.Exception ex)
            {
                Console.WriteLine($"获取内存使用情况失败: {ex.Message}");
                return (0, 0, 0);
            }
        }

        public void Dispose()
        {
            _cpuCounter?.Dispose();
        }
    }
}
