using System;
using System.IO;
using Xunit;

namespace APP_JOB_TESTS
{
    public class AppJobDescTests : ProgramRunner
    {
        const string exe = "APP_JOB_DESC.exe";

        // data/desc.xlsx: sheets sty2024, lut2024 and opis, the last one skipped for its short name;
        // Kowalski Jan comes again in sty2024 after Nowak Anna.
        static readonly string expected = string.Join(Environment.NewLine,
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>",
            "<app_job_desc xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"app_job.xsd\" xsi:type=\"APP_JOB_DESC_1\">",
            "\t<desc_date month=\"sty\" year=\"2024\">",
            "\t\t<desc_person name=\"Kowalski Jan\">",
            "\t\t\t<desc_person_def type=\"toDo\" value=\"raport\" />",
            "\t\t\t<desc_person_def type=\"toDo\" value=\"faktury\" />",
            "\t\t\t<desc_person_def type=\"toDo\" value=\"telefon\" />",
            "\t\t\t<desc_person_def type=\"did\" value=\"raport gotowy\" />",
            "\t\t\t<desc_person_def type=\"did\" value=\"faktury wyslane\" />",
            "\t\t</desc_person>",
            "\t\t<desc_person name=\"Nowak Anna\">",
            "\t\t\t<desc_person_def type=\"toDo\" value=\"5\" />",
            "\t\t\t<desc_person_def type=\"did\" value=\"spotkanie z klientem\" />",
            "\t\t</desc_person>",
            "\t</desc_date>",
            "\t<desc_date month=\"lut\" year=\"2024\">",
            "\t\t<desc_person name=\"Nowak Anna\">",
            "\t\t\t<desc_person_def type=\"toDo\" value=\"plan\" />",
            "\t\t</desc_person>",
            "\t</desc_date>",
            "</app_job_desc>");

        /// <summary>
        /// Resolved from the test assembly's folder rather than dir, so the original workbook is
        /// found whatever the program's working directory is.
        /// </summary>
        static readonly string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "desc.xlsx");

        /// <summary>
        /// Copies the source workbook into dir under the given name and returns the copy's path.
        /// File.Copy throws if that name already exists, so each test copies a name at most once.
        /// </summary>
        string workbook(string name)
        {
            string path = Path.Combine(dir, name);
            File.Copy(source, path);
            return path;
        }

        [Fact]
        public void HelpPrintsUsage()
        {
            Assert.Contains("APP_JOB_DESC.exe --in in.xlsx --out out.xml", run(exe, "--help"));
        }

        [Fact]
        public void ConvertWritesTheWorkbookAsXml()
        {
            workbook("in.xlsx");

            Assert.Equal("Converted", run(exe, "--in in.xlsx --out out.xml").Trim());
            Assert.Equal(expected, File.ReadAllText(Path.Combine(dir, "out.xml")));
        }

        [Fact]
        public void NoOutWritesXmlBesideTheWorkbook()
        {
            // The upper-case extension checks that, without --out, the output is still named
            // in.xml beside the input.
            string path = workbook("in.XLSX");

            Assert.Equal("Converted", run(exe, "--in in.XLSX").Trim());
            Assert.Equal(expected, File.ReadAllText(Path.Combine(dir, "in.xml")));
            // Comparing bytes with the source shows that converting leaves the input workbook
            // unchanged.
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(path));
        }

        [Fact]
        public void MissingWorkbookPrintsTheMessageAndWritesNoXml()
        {
            // No workbook is copied here. run reads only standard output, so the error message
            // must be printed there, and out.xml must not be created.
            Assert.Contains("Could not find file", run(exe, "--in missing.xlsx --out out.xml"));
            Assert.False(File.Exists(Path.Combine(dir, "out.xml")));
        }
    }
}
