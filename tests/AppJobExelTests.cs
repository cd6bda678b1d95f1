/*
 * Runs APP_JOB_EXEL.exe on a tab-separated text report written into the test folder and checks the
 * .def files it produces under o/YEAR_MONTH. Each page, starting at its company header line,
 * yields one file named after the employee. In that file name, Polish letters become plain ones
 * and spaces become underscores.
 */
using System;
using System.IO;
using Xunit;

namespace APP_JOB_TESTS
{
    public class AppJobExelTests : ProgramRunner
    {
        const string exe = "APP_JOB_EXEL.exe";

        /// <summary>
        /// Ends with a trailing newline so the result can be compared with whole .def files, which
        /// end with one.
        /// </summary>
        static string lines(params string[] x)
        {
            return string.Join(Environment.NewLine, x) + Environment.NewLine;
        }

        [Fact]
        public void HelpPrintsUsage()
        {
            Assert.Contains("APP_JOB_EXEL.exe --in in.txt --out o", run(exe, "--help"));
        }

        [Fact]
        public void ConvertWritesOneSheetPerEmployeePage()
        {
            // Page 1 separates fields with tabs and runs of spaces, page 2 with single spaces. The
            // name, month and year at the end of each second line choose the folder, 2024_05 or
            // 2024_06.
            File.WriteAllText(Path.Combine(dir, "in.txt"), lines(
                "ELRELIO Sp. z o.o.\t\tstrona 1",
                "Przykladowa 5 m.\t  Kowalski   Jan 05 2024",
                " \t ",
                "Dni wolne: 4",
                "\tnr\tdni\tgodz.\tnocna\tnadl.",
                "\t1\t\t8\t0\t0",
                "\t2\t\t8\t2\t1",
                "RAZEM\t16\t2\t1",
                "w miesiącu\t168\t21\tUb - urlop",
                "ELRELIO Sp. z o.o.\tstrona 2",
                "Przykladowa 5 m. Żółć Łucja 06 2024",
                "wolne",
                "\tnr\tdni\tgodz.",
                "\t1\tť—«˝\t8",
                "\t2\t¤ăŕŤ\t6",
                "RAZEM 14 0",
                "w miesiącu 160 20 Ub - urlop"));

            Assert.Equal("Converted", run(exe, "--in in.txt --out o").Trim());

            // Day rows lose their leading tab. RAZEM becomes Pracowal and "w miesiącu" becomes
            // Wszystkich, each keeping only its first two numbers, e.g. 16 2 and 168 21.
            Assert.Equal(lines("Kowalski Jan 05 2024", "\t\t \t \t \t ", "1\t8\t0\t0", "2\t8\t2\t1", "Pracowal 16 2", "Wszystkich 168 21"),
                File.ReadAllText(Path.Combine(dir, "o", "2024_05", "Kowalski_Jan.def")));
            Assert.Equal(lines("Zolc Lucja 06 2024", "\t\t \t ", "1\tLSzZ\t8", "2\tANOZ\t6", "Pracowal 14 0", "Wszystkich 160 20"),
                File.ReadAllText(Path.Combine(dir, "o", "2024_06", "Zolc_Lucja.def")));
            // Exactly two files anywhere under o, one per page.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(dir, "o"), "*", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void MissingInPrintsTheErrorInsteadOfConverted()
        {
            string output = run(exe, "--out o");

            Assert.Contains("System.ArgumentException", output);
            Assert.DoesNotContain("Converted", output);
            Assert.False(Directory.Exists(Path.Combine(dir, "o")));
        }
    }
}
