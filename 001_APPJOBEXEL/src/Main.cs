/*
 * Converts one text export into one output file per page. Command-line flags are matched against
 * --in, --out and --help and stored in a process-wide singleton, which Main then queries. readFile
 * splits the input into pages at marker lines, and Main scans each page line by line. Along the
 * way it collects a heading, table rows between a "wolne" line and a "RAZEM" line, and two summary
 * lines. Pages without the "Przykladowa 5 m." heading are skipped; the others are cleaned up and
 * written to a folder and file named from words of that heading. Any exception is printed instead
 * of "Converted".
 */
using System;
using System.Collections.Generic;
using System.IO;

    /// <summary>
    /// Pairs a recognised flag with the command-line word that follows it, or "" when the flag is
    /// the last word.
    /// </summary>
    public struct PArgumentsStruct
    {
        public string cmd;
        public string arg;
    }

    /// <summary>
    /// Holds the parsed arguments for the whole process; Main fills it once with load and then
    /// reads it through isArg and arg.
    /// </summary>
    public class PArgumentsSingleton
    {
        /* Singleton */
        private static PArgumentsSingleton instance;

        /* Variables*/
        public List<PArgumentsStruct> _args = new List<PArgumentsStruct>();

        private PArgumentsSingleton() { } /* konstruktor*/

        /* Zbiór metod tworzy właściwość */
        public static PArgumentsSingleton Instance
        {
            /* Publiczna metoda typu get, bez set */
            get
            {
                /* Tworzenie nowej instancji, 
                   jeżeli instancja nie istnieje */
                if (instance == null)
                {
                    /*  Tworzymy nową instancje
                    *   PArgumentsSingleton
                    */
                    instance = new PArgumentsSingleton();
                }

                /* zwrot instancji do Instance */
                return instance;
            }
        }

        /// <summary>
        /// Every input word equal to a valid type adds a pair, so repeated flags give repeated
        /// pairs, and calling load again appends to them. The next word is taken even when it is
        /// itself a flag. Example: ["--in","--help"] gives (--in,"--help") and (--help,"").
        /// </summary>
        public void load(List<string> validTypes, List<string> inCmds)
        {
            List<string> __inCmds = new List<string>(inCmds);

            for (int i = 0; i < __inCmds.Count; i++)
            {
                for (int j = 0; j < validTypes.Count; j++)
                {
                    if (__inCmds[i] == validTypes[j])
                    {
                        PArgumentsStruct tArgStruct;

                        tArgStruct.cmd = validTypes[j];

                        if (i + 1 < __inCmds.Count)
                            tArgStruct.arg = __inCmds[i + 1];
                        else
                            tArgStruct.arg = "";

                        /* zapisywanie argumentów*/
                        _args.Add(tArgStruct);
                    }
                }
            }
        }

        /// <summary>
        /// True when any stored pair has this flag, whatever its value.
        /// </summary>
        public bool isArg(string name)
        {
            for (int j = 0; j < _args.Count; j++)
                if (_args[j].cmd == name)
                    return true;

            return false;
        }

        /// <summary>
        /// Returns the value of the first matching pair, so "--in a --in b" yields "a". A missing
        /// flag and a flag given last both yield "".
        /// </summary>
        public string arg(string type)
        {
            for (int j = 0; j < _args.Count; j++)
                if (_args[j].cmd == type)
                    return _args[j].arg;
            return "";
        }

        /// <summary>
        /// Collects every value for the flag in command-line order; the list is empty when the flag
        /// is absent.
        /// </summary>
        public List<string> args(string type)
        {
            List<string> toR = new List<string>();
            for (int j = 0; j < _args.Count; j++)
                if (_args[j].cmd == type)
                    toR.Add( _args[j].arg);
            return toR;
        }
    }

namespace APP_JOB_EXEL
{
    class Program
    {
        static void Main(string[] args)
        {
            List<string> validTypes = new List<string>();
            List<string> inCmds = new List<string>();

            validTypes.Add("--in");
            validTypes.Add("--out");
            validTypes.Add("--help");

            foreach (string c in args)
            {
                inCmds.Add(c);
            }

            /* importowanie argumentów */
            PArgumentsSingleton.Instance.load(validTypes, inCmds);

            // File reading, parsing, directory creation and writing all report failures through
            // the catch below, which prints the exception.
            try
            {
                if(PArgumentsSingleton.Instance.isArg("--help"))
                {
                    Console.WriteLine("APP_JOB_EXEL.exe --in in.txt");
                    Console.WriteLine("APP_JOB_EXEL.exe --in in.txt --out o");
                    Console.WriteLine("");
                    Console.WriteLine(" --in path to in file");
                    Console.WriteLine(" --out path to out file");
                    Console.WriteLine(" --help");
                }
                else
                {
                    // Without --in, ifn is "", and reading it throws into the catch.
                    string ifn = PArgumentsSingleton.Instance.arg("--in");
                    string ofp = PArgumentsSingleton.Instance.arg("--out");

                    // Without --out, the output folders are created under the current working
                    // directory.
                    if (ofp == "")
                        ofp = Environment.CurrentDirectory;

                    List<string> infileData = readFile(ifn);

                    foreach (string infileDataElm in infileData)
                    {
                        List<string> infileDataLines = linesFromString(infileDataElm); // jedna strona

                        string beginln = "";
                        string tble = "";
                        string summary = "";
                        string summary2 = "";

                        // Set by a "wolne" line and cleared by a "RAZEM" line; only plain lines
                        // seen in between are appended as table rows. Because the checks are an
                        // else-if chain, a line matching any earlier marker is never taken as a
                        // row.
                        bool includeln = false;

                        foreach (string ln in infileDataLines)
                        {
                            // The heading is the text after the marker, with tabs removed, spaces
                            // collapsed, leading spaces stripped and Polish letters folded. If
                            // several lines match, the last one wins.
                            if (ln.IndexOf("Przykladowa 5 m.") >= 0)
                            {
                                int ip = 0;

                                ip += ln.IndexOf("Przykladowa 5 m.");
                                ip += "Przykladowa 5 m.".Length;

                                beginln = polishCharsReplace(removeFirstSpace(replaceSpaces(ln.Substring(ip).Replace("\t",""))));
                            }
                            else if (ln.IndexOf("wolne") >= 0)
                            {
                                includeln = true;
                            }
                            else if(ln.IndexOf("nr\t") >= 0) // nagłówek tabeli
                            {
                                // zamiana dla ulatwienia sparsowania

                                tble = ln;
                                // Words are replaced by blanks of the same length to keep column
                                // positions. "**)" is replaced before "*)" so the longer marker is
                                // not split.
                                tble = tble.Replace("nazwa", "     ");
                                tble = tble.Replace("dni", "   ");
                                tble = tble.Replace(" i ", "   ");
                                tble = tble.Replace("godz.", "     ");
                                tble = tble.Replace("nocna", "     ");
                                tble = tble.Replace("nadl.", "     ");
                                tble = tble.Replace("real.", "     ");
                                tble = tble.Replace("**)", "   ");
                                tble = tble.Replace("*)", "  ");
                                tble = tble.Replace("\tnr", "");
                                tble = replaceTabs(tble) + Environment.NewLine;
                                // tble is reassigned here, so any rows appended before the header
                                // line are discarded. The extra leading tab survives the first-tab
                                // cut at the write step, so the header keeps its first field.
                                tble = "\t\t" + tble;
                            }
                            else if (ln.IndexOf("RAZEM") >= 0) // sumuj
                            {
                                // 5 is the length of "RAZEM". Tabs become spaces and runs are
                                // collapsed, then only the first three space-separated tokens are
                                // kept. Example: "RAZEM\t160\t8\tx" gives "Pracowal 160 8". Fewer
                                // than three tokens throws into the catch.
                                includeln = false;

                                int e = 0;
                                e += ln.IndexOf("RAZEM");
                                e += 5;
                                summary = "Pracowal" + replaceSpaces( ln.Substring(e).Replace("\t"," ") );

                                string[] summarys = summary.Split(" ".ToCharArray());

                                summary = summarys[0] + " " + summarys[1] + " " + summarys[2];
                            }
                            else if (ln.IndexOf("Ub - urlop") >= 0) // sumuj
                            {
                                int e = 0;
                                int f = 0;

                                // The slice starts 10 characters after where "w miesi" begins and
                                // ends where "Ub -" begins. Both must be found on this line with
                                // the start not past the end, or Substring throws. Like the RAZEM
                                // summary, only three tokens are kept.
                                e += ln.IndexOf("w miesi");
                                e += 10;

                                f += ln.IndexOf("Ub -");
                                summary2 = "Wszystkich" + replaceSpaces(ln.Substring(e, f - e).Replace("\t", " "));

                                string[] summarys = summary2.Split(" ".ToCharArray());

                                summary2 = summarys[0] + " " + summarys[1] + " " + summarys[2];
                            }
                            else if (includeln)
                            {
                                // Runs of tabs in a row are collapsed to single tabs, so the
                                // first-tab cut at the write step removes exactly the first field.
                                tble += replaceTabs(ln) + Environment.NewLine;
                            }
                        }
                        // A page without a heading produces no file, for example text that comes
                        // before the first marker line.
                        if (beginln.Length == 0)
                            continue;

                        // The heading needs at least four space-separated words. For "w0 w1 w2 w3"
                        // the folder is "w3_w2" and the file is "w0_w1.def".
                        string[] versarr = beginln.Split(" ".ToCharArray());

                        string nr = versarr[0] + "_" + versarr[1];
                        string rr = versarr[3] + "_" + versarr[2];

                        string dirname = Path.Combine(ofp, rr);

                        if (!System.IO.Directory.Exists(dirname))
                            System.IO.Directory.CreateDirectory(dirname);

                        // Each sheet is written to
                        // <out>/<versarr[3]>_<versarr[2]>/<versarr[0]>_<versarr[1]>.def, so a
                        // repeated name in the same folder overwrites the earlier file.
                        StreamWriter sw = new StreamWriter(Path.Combine(ofp, rr, nr + ".def"));
                        string toWrite = "";

                        toWrite += beginln + Environment.NewLine;
                        List<string> jtble = linesFromString(tble);
                        for (int i = 0; i < jtble.Count; i++)
                            toWrite += jtble[i].Substring(jtble[i].IndexOf("\t") + 1) + Environment.NewLine;

                        toWrite += summary + Environment.NewLine;
                        toWrite += summary2 + Environment.NewLine;

                        // Removes the empty line left when summary or summary2 is "". Example: an
                        // empty summary2 makes the text end in two newlines, which this reduces to
                        // one.
                        toWrite = toWrite.Replace(Environment.NewLine + Environment.NewLine, Environment.NewLine);

                        // Spaces are collapsed until no pair remains past the first character;
                        // tabs are left as they are.
                        while(toWrite.IndexOf("  ") > 0)
                        {
                            toWrite = toWrite.Replace("  ", " ");
                        }
                        // charsReplace runs on the whole output, whereas polishCharsReplace was
                        // applied only to the heading.
                        sw.Write(charsReplace(toWrite));
                        sw.Close();
                    } // foreach (string infileDataElm in infileData)

                    Console.WriteLine("Converted");

                } // else if (PArgumentsSingleton.Instance.isArg("--help"))
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Strips leading ' ' characters one at a time by recursion. Tabs stay, and "" is returned
        /// unchanged.
        /// </summary>
        static string removeFirstSpace(string x)
        {
            string z = x;

            if(x.Length > 0)
            {
                if(x[0] == ' ')
                {
                    z = z.Remove(0, 1);
                    return removeFirstSpace(z);
                }
            }

            return z;
        }

        /// <summary>
        /// Maps a fixed set of single characters to ASCII letters across the whole output text.
        /// </summary>
        static string charsReplace(string x)
        {
            string z = x;

            // Chars ligatures

            z = z.Replace("ť", "L");
            z = z.Replace("—", "S");
            z = z.Replace("«", "z");
            z = z.Replace("˝", "Z");
            z = z.Replace("¤", "A");
            z = z.Replace("ă", "N");
            z = z.Replace("ŕ", "O");
            z = z.Replace("Ť", "Z");

            return z;
        }

        /// <summary>
        /// Folds lowercase and uppercase Polish letters to their base letters. The heading passes
        /// through here, so the folder and file names built from it carry base letters.
        /// </summary>
        static string polishCharsReplace(string x)
        {
            string z = x;

            z = z.Replace("ą", "a");
            z = z.Replace("ć", "c");
            z = z.Replace("ę", "e");
            z = z.Replace("ł", "l");
            z = z.Replace("ń", "n");
            z = z.Replace("ó", "o");
            z = z.Replace("ś", "s");
            z = z.Replace("ź", "z");
            z = z.Replace("ż", "z");

            z = z.Replace("Ą", "A");
            z = z.Replace("Ć", "C");
            z = z.Replace("Ę", "E");
            z = z.Replace("Ł", "L");
            z = z.Replace("Ń", "N");
            z = z.Replace("Ó", "O");
            z = z.Replace("Ś", "S");
            z = z.Replace("Ź", "Z");
            z = z.Replace("Ż", "Z");

            return z;
        }

        /// <summary>
        /// Each pass halves runs of spaces until none remain. Example: 5 spaces become 3, then 2,
        /// then 1.
        /// </summary>
        static string replaceSpaces(string x)
        {
            string z = x.Replace("  ", " ");

            if(z.IndexOf("  ") >= 0)
                return replaceSpaces(z);

            return z;
        }

        /// <summary>
        /// Collapses tab runs the same way replaceSpaces collapses spaces.
        /// </summary>
        static string replaceTabs(string x)
        {
            string z = x.Replace("\t\t", "\t");

            if(z.IndexOf("\t\t") >= 0)
                return replaceTabs(z);

            return z;
        }

        static List<string> linesFromString(string x)
        {
            List<string> rv = new List<string>();

            // Splits on each character of Environment.NewLine separately. A "\r\n" pair therefore
            // yields an empty piece, which the length check drops along with truly blank lines.
            string[] lines = x.Split(Environment.NewLine.ToCharArray());

            foreach(string c in lines)
            {
                if(c.Length > 0)
                    rv.Add(c);
            }

            return rv;
        }

        static List<string> readFile(string fileName)
        {
            List<string> rv = new List<string>();

            // Failing to read the file is passed on to Main, which prints it instead of
            // "Converted".
            string[] alines = System.IO.File.ReadAllLines(fileName);

            // Only building the pages is covered here; an exception is printed, and the pages
            // collected so far are still returned.
            try
            {
                string page = "";

                foreach (string aline in alines)
                {
                    string withoutBlanks = aline.Replace(" ", "").Replace("\t", "");

                    // Lines that are only spaces and tabs are dropped; each "ELRELIO" line
                    // starts a new page and closes the one built so far.
                    if (withoutBlanks.Length > 0)
                    {
                        if(withoutBlanks.IndexOf("ELRELIO") >= 0)
                        {
                            if (page.Length > 0)
                                rv.Add(page);

                            page = "";
                        }

                        page += aline + Environment.NewLine;
                    }
                }
                // The last page is added even when empty, so input with no non-blank lines yields
                // a single "" page.
                rv.Add(page);
            }
            catch(Exception e)
            {
                Console.Write(e.ToString());
            }

            return rv;
        }
    }
}
