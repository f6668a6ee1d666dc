/*
 * Exercises the file-based helpers in CoreTool: the write and read cycle of IniFileHelper and its
 * error path, line appending in TxtHelper, SysJosnConfig loading Config/Configs.json from the
 * program folder, and the CPU and memory readings of SystemMonitor. IniFileHelper keeps the file
 * chosen by CreateIniFile, so each INI test calls CreateIniFile first and then writes and reads by
 * section and key only. The JSON test writes into the real base directory and deletes its file
 * afterwards.
 */
using System;
using System.IO;
using CoreTool;
using Xunit;

namespace Tests
{
    public class CoreToolFileTests
    {
        [Fact]
        public void IniFileHelper_writes_reads_back_replaces_and_gives_empty_for_a_missing_key()
        {
            string dir = Ui.TempCurrentDirectory();
            // The folder is given with a trailing separator and a subfolder that doesn't exist
            // yet; the read of cfg/app.ini below shows that the file ends up there.
            IniFileHelper.CreateIniFile(Path.Combine(dir, "cfg") + Path.DirectorySeparatorChar, "app.ini");

            Assert.True(IniFileHelper.WriteIniData("Serial", "Port", "COM3"));
            Assert.True(IniFileHelper.WriteIniData("Serial", "Baud", "9600"));
            Assert.True(IniFileHelper.WriteIniData("设备", "名称", "一号机"));
            // Writing Port a second time replaces its value in place: the file check below has one
            // Port line, still ahead of Baud.
            Assert.True(IniFileHelper.WriteIniData("Serial", "Port", "COM7"));

            Assert.Equal("COM7", IniFileHelper.ReadIniData("Serial", "Port"));
            Assert.Equal("9600", IniFileHelper.ReadIniData("Serial", "Baud"));
            // Non-ASCII section, key and value names survive the round trip through the file.
            Assert.Equal("一号机", IniFileHelper.ReadIniData("设备", "名称"));
            // A missing key and a missing section both read back as an empty string, unlike a
            // missing file, which gives null.
            Assert.Equal("", IniFileHelper.ReadIniData("Serial", "Parity"));
            Assert.Equal("", IniFileHelper.ReadIniData("Nope", "Port"));
            Assert.Equal(new[] { "[Serial]", "Port=COM7", "Baud=9600", "[设备]", "名称=一号机" },
                File.ReadAllLines(Path.Combine(dir, "cfg", "app.ini")));
        }

        [Fact]
        public void IniFileHelper_ReadIniData_gives_null_and_a_message_box_for_a_missing_file()
        {
            Ui.Run(() =>
            {
                string dir = Ui.TempCurrentDirectory();
                IniFileHelper.CreateIniFile(dir + Path.DirectorySeparatorChar, "gone.ini");
                // Deleting the file after CreateIniFile leaves the helper pointing at a file that
                // is gone, which is the case the next read reports with a message box.
                File.Delete(Path.Combine(dir, "gone.ini"));
                var shown = Ui.AnswerNextDialog("OK");
                Assert.Null(IniFileHelper.ReadIniData("Serial", "Port"));
                Assert.Contains("节点：Serial，键名：Port：读取配置文件错误！", shown);
            });
        }

        [Fact]
        public void TxtHelper_WriteTxt_appends_lines_creating_the_folder()
        {
            string dir = Ui.TempCurrentDirectory();
            // The path uses backslashes because WriteTxt needs one to find the folder part, as the
            // last assert shows.
            string file = dir + "\\out\\day.txt";
            Assert.True(TxtHelper.WriteTxt(file, "first"));
            // The second call appends rather than overwrites, giving two lines.
            Assert.True(TxtHelper.WriteTxt(file, "second"));
            Assert.Equal(new[] { "first", "second" }, File.ReadAllLines(Path.Combine(dir, "out", "day.txt")));
            // No backslash: no folder part, so nothing is written.
            Assert.False(TxtHelper.WriteTxt("day.txt", "x"));
        }

        [Fact]
        public void SysJosnConfig_InitConfig_reads_Configs_json_beside_the_program()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "Configs.json");
            try
            {
                File.WriteAllText(path, "{ \"Title\": \"Line 3\", \"Port\": 502 }");
                // InitConfig reads the file again on each call, which is why rewriting the file
                // and calling it again tests new content.
                SysJosnConfig.InitConfig();
                Assert.Equal("Line 3", (string)SysJosnConfig.Params.Title);
                Assert.Equal(502, (int)SysJosnConfig.Params.Port);

                File.WriteAllText(path, "{ \"Title\": ");
                // Truncated JSON surfaces as an exception from InitConfig; any exception type is
                // accepted.
                Assert.ThrowsAny<Exception>(() => SysJosnConfig.InitConfig());
            }
            finally
            {
                // The file sits beside the test binaries, not in a temporary folder, so it is
                // removed even when an assert fails.
                File.Delete(path);
            }
        }

        [Fact]
        public void SystemMonitor_reports_cpu_and_memory()
        {
            using (var monitor = new SystemMonitor())
            {
                // A monitor is read at intervals; the reading covers the time since the last one.
                System.Threading.Thread.Sleep(1000);
                float cpu = monitor.GetCpuUsage();
                Assert.InRange(cpu, 0, 100);
                Assert.True(monitor.GetCpuUsageByProcess() > 0);
                var (total, used, percentage) = monitor.GetMemoryUsage();
                Assert.True(total > 0);
                // Used memory and its percentage are bounded just above zero, so a zero reading
                // fails the test.
                Assert.InRange(used, 0.0001f, total);
                Assert.InRange(percentage, 0.0001f, 100);
            }
        }
    }
}
