/*
 * Runs the LangExporter tool on temporary folders of lang_XXX.txt files and checks the lang.csv it
 * writes and its exit code. Each test writes its input files, calls RunExporter with the folder as
 * both working directory and argument, then reads the CSV back, splitting rows on CRLF and cells
 * on semicolons.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace AASW17.Tests
{
    public class LangExporterTests
    {
        // The tool waits for a key before it exits, so it runs on a terminal (script) that is sent one.
        static int RunExporter(string workDir, params string[] args)
        {
            var dll = Path.Combine(AppContext.BaseDirectory, "LangExporter.dll");
            // Each part is single-quoted so the shell that script starts keeps a path with spaces
            // as one word.
            var cmd = string.Join(" ", new[] { "dotnet", dll }.Concat(args).Select(a => "'" + a + "'"));
            var psi = new ProcessStartInfo("script") { WorkingDirectory = workDir, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            // -e makes script return the tool's exit code; /dev/null discards the typescript it
            // would write.
            foreach (var a in new[] { "-qec", cmd, "/dev/null" }) psi.ArgumentList.Add(a);
            using var p = Process.Start(psi);
            p.StandardInput.Write("\n");
            p.StandardInput.Close();
            // Draining the output before WaitForExit keeps a full pipe from blocking the tool.
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return p.ExitCode;
        }

        [Fact]
        public void MergesLanguageFilesIntoCsv()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            // The comment line gives no row: a header plus ids 1 to 3 make the 4 rows.
            File.WriteAllLines(Path.Combine(dir, "lang_ENG.txt"), new[] { "// comment", "1 One", "2 Two", "3 Three" });
            File.WriteAllLines(Path.Combine(dir, "lang_ITA.txt"), new[] { "1 Uno", "3 Tre" });

            Assert.Equal(0, RunExporter(dir, dir));

            var rows = File.ReadAllText(Path.Combine(dir, "lang.csv")).Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
            var header = rows[0].Split(';');
            Assert.Equal(2, header.Length);
            Assert.Equal(4, rows.Length);
            int eng = Array.IndexOf(header, "ENG"), ita = Array.IndexOf(header, "ITA");
            var two = rows[2].Split(';');
            Assert.Equal("0002 Two", two[eng]);
            // ITA has no id 2, so its cell holds only the padded id and a space.
            Assert.Equal("0002 ", two[ita]);
            Assert.Equal("0003 Tre", rows[3].Split(';')[ita]);
        }

        [Fact]
        public void TextWithSemicolonStaysInItsCell()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllLines(Path.Combine(dir, "lang_ENG.txt"), new[] { "1 Yes; no" });

            Assert.Equal(0, RunExporter(dir, dir));

            Assert.Equal("\"0001 Yes; no\";", File.ReadAllText(Path.Combine(dir, "lang.csv")).Split("\r\n")[1]);
        }

        [Fact]
        public void NoArgumentsIsUsageError()
        {
            // Exit code 2 stands for missing arguments.
            Assert.Equal(2, RunExporter(Path.GetTempPath()));
        }
    }
}
