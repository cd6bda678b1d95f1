/*
 * Converts a spreadsheet workbook into an XML description of per-person tasks. Main hands the
 * command-line tokens to PArgumentsSingleton, then either prints usage or passes absolute input
 * and output paths to convert. convert reads every sheet over OLE DB and groups each sheet's rows
 * by the osoba column into personDesc objects holding the zlecone and wykonane texts. Only after
 * the connection is closed does it write the nested dictionaries as desc_date, desc_person and
 * desc_person_def elements, cleaning each value with removeSpaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Data;
using System.Xml;
using System.IO;

namespace APP_JOB_DESC
{
    class Program
    {
        static void Main(string[] args)
        {
            // Only these flags are recognised by the parser; any other token matters only as the
            // value of the flag before it.
            List<String> validTypes = new List<string>();
            List<String> inCmds = new List<string>();

            validTypes.Add("--in");
            validTypes.Add("--out");
            validTypes.Add("--help");

            foreach (string a in args)
            {
                inCmds.Add(a);
            }

            // na start przeparsuj arg
            PArgumentsSingleton.Instance.load(validTypes, inCmds);

            // Any exception from path handling, the workbook connection or writing the output
            // lands in the catch, which prints only its message, so Main still returns normally.
            try
            {
                // --help wins over any other flags given alongside it.
                if (PArgumentsSingleton.Instance.isArg("--help"))
                {
                    Console.WriteLine("APP_JOB_DESC.exe --in in.xlsx --out out.xml");
                    Console.WriteLine("");
                    Console.WriteLine(" --in path to in file");
                    Console.WriteLine(" --out path to out file");
                    Console.WriteLine(" --help");
                }
                else
                {
                    // arg returns an empty string for an absent flag or one with no following
                    // token, so a missing --in reaches the path calls as empty.
                    string _in = PArgumentsSingleton.Instance.arg("--in");
                    string _out = PArgumentsSingleton.Instance.arg("--out");

                    // With no --out, the output sits next to the input with its extension swapped,
                    // e.g. in.xlsx gives in.xml.
                    if (!PArgumentsSingleton.Instance.isArg("--out"))
                    {
                        _out = Path.ChangeExtension(_in, ".xml");
                    }

                    convert(Path.GetFullPath(_in), Path.GetFullPath(_out));
                    Console.WriteLine("Converted");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0}", ex.Message);
            }
        }

        /// <summary>
        /// Reads every sheet of the workbook at filepath and writes the XML to saveto, replacing
        /// any existing file. The path is embedded in single quotes in the connection string, and
        /// Open needs the ACE OLE DB provider installed.
        /// </summary>
        private static void convert(string filepath, string saveto)
        {
            OleDbConnection con = new OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source='" + filepath + "';Extended Properties=Excel 12.0;");

            con.Open();

            DataSet ds;
            OleDbDataAdapter adapter;

            // The Tables schema lists one row per sheet; its TABLE_NAME is used below, in
            // brackets, as the table of each select.
            DataTable dt = con.GetSchema("Tables");

            // te slujza do pobrania opisu
            List<string> sheetnames = new List<string>();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                sheetnames.Add(dt.Rows[i]["TABLE_NAME"].ToString());
            }
            
            // zresetuj con-a
            con.ResetState();

            // Outer key is the sheet name as listed by the schema, inner key the osoba text of a
            // row.
            Dictionary<string, Dictionary<string, personDesc>> oDesc = new Dictionary<string, Dictionary<string, personDesc>>();

            Dictionary<string, personDesc> oPersonDesc;

            foreach (string name in sheetnames)
            {
                adapter = new OleDbDataAdapter("select * from [" + name + "]", con);
                // The mapping only renames the filled table; it is read back by index as
                // Tables[0].
                adapter.TableMappings.Add("Table", "TestTable");
                ds = new DataSet();
                adapter.Fill(ds);

                // dodaj nowa date do oDesc
                oPersonDesc = new Dictionary<string, personDesc>();
                // The sheet is registered before its rows are read, so a sheet whose rows fail
                // still appears with the persons collected up to the failure.
                oDesc.Add(name, oPersonDesc);

                // An exception anywhere in the row loop silently ends reading of this sheet and
                // moves on to the next one.
                try
                {
                    // Reset per sheet, so continuation rows never attach to a person from an
                    // earlier sheet.
                    string clipName = "";

                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        // jesli kolumna istneje to wczytaj
                        string osoba = "";
                        string zlecone = "";
                        string wykonane = "";

                        // A missing column makes the indexer throw; the empty catch leaves the
                        // value empty, so sheets lacking a column still load.
                        try
                        {
                            osoba = dr["osoba"].ToString();
                        }
                        catch
                        { }

                        try
                        {
                            zlecone = dr["zlecone"].ToString();
                        }
                        catch
                        { }
                        

                        try
                        {
                            wykonane = dr["wykonane"].ToString();
                        }
                        catch
                        { }
                        

                        // A named row opens a person, or adds to it when the name was already
                        // seen in this sheet, so all rows of one person merge. Unnamed rows
                        // extend the last person; unnamed rows before any named row are skipped.
                        if (osoba.Length > 0)
                        {
                            if (!oPersonDesc.ContainsKey(osoba))
                            {
                                // dodaj obiekt
                                personDesc tmp = new personDesc();
                                tmp.addZlecone(zlecone);
                                tmp.addWykonane(wykonane);

                                oPersonDesc.Add(osoba, tmp);
                            }
                            else
                            {
                                // wpisz do istniejacego obiektu
                                oPersonDesc[osoba].addZlecone(zlecone);
                                oPersonDesc[osoba].addWykonane(wykonane);
                            }

                            // Remembered so following rows with an empty osoba join this person.
                            // Example: rows (X, t1, d1) then (blank, t2, blank) give X zlecone
                            // [t1, t2] and wykonane [d1, empty]; the empty entry is dropped when
                            // writing.
                            clipName = osoba;
                        }
                        else if (clipName.Length > 0)
                        {
                            // to czesc wykonane i zostanie do poprzedniego rekordu
                            oPersonDesc[clipName].addZlecone(zlecone);
                            oPersonDesc[clipName].addWykonane(wykonane);
                        }
                    }
                }
                catch (Exception)
                { }
                
            }
            
            con.Close();

            XmlWriterSettings xmlSetings = new XmlWriterSettings();
            xmlSetings.Indent = true;
            xmlSetings.IndentChars = "\t";

            using (XmlWriter xWrite = XmlWriter.Create(saveto, xmlSetings))
            {
                xWrite.WriteStartDocument();

                xWrite.WriteStartElement("app_job_desc");
                // Declares the xsi prefix so the schema location and type attributes after it are
                // written in that namespace.
                xWrite.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                xWrite.WriteAttributeString("xsi", "noNamespaceSchemaLocation", null, "app_job.xsd");
                xWrite.WriteAttributeString("xsi", "type", null, "APP_JOB_DESC_1"); //type of desc                    

                foreach (KeyValuePair<string, Dictionary<string, personDesc>> kvp in oDesc)
                {
                    string sDate = kvp.Key;

                    // Sheet names shorter than 7 characters are skipped with all their persons.
                    // Otherwise the first 3 characters become month and the next 4 year: a sheet
                    // listed as abc1234$ gives month abc and year 1234, and anything past the
                    // seventh character is ignored.
                    if (sDate.Length >= 7)
                    {
                        string month = sDate.Substring(0, 3);
                        string year = sDate.Substring(3, 4);

                        xWrite.WriteStartElement("desc_date");
                        xWrite.WriteAttributeString("month", month);
                        xWrite.WriteAttributeString("year", year);

                        foreach (KeyValuePair<string, personDesc> kvp2 in kvp.Value)
                        {
                            string personName = kvp2.Key;
                            personDesc personDesc = kvp2.Value;

                            xWrite.WriteStartElement("desc_person");
                            xWrite.WriteAttributeString("name", personName);

                            // wypluj wszystkie pod spodem

                            for (int i = 0; i < personDesc.zlecone.Count; i++)
                            {
                                // Empty texts, such as those added for blank cells on continuation
                                // rows, are not written.
                                if (personDesc.zlecone[i].Length > 0)
                                {
                                    xWrite.WriteStartElement("desc_person_def");
                                    xWrite.WriteAttributeString("type", "toDo");
                                    xWrite.WriteAttributeString("value", removeSpaces(personDesc.zlecone[i]));
                                    xWrite.WriteEndElement();
                                }
                            }

                            for (int i = 0; i < personDesc.wykonane.Count; i++)
                            {
                                if (personDesc.wykonane[i].Length > 0)
                                {
                                    xWrite.WriteStartElement("desc_person_def");
                                    xWrite.WriteAttributeString("type", "did");
                                    xWrite.WriteAttributeString("value", removeSpaces(personDesc.wykonane[i]));
                                    xWrite.WriteEndElement();
                                }
                            }
                            xWrite.WriteEndElement();
                        }
                        xWrite.WriteEndElement();
                    }
                }

                xWrite.WriteEndElement();

                xWrite.WriteEndDocument();
            }
        }

        /// <summary>
        /// Replaces every no-break space followed by a space with one space, repeating until none
        /// remains. Example: a, two no-break spaces, a space, b becomes a, no-break space, space, b
        /// after one pass and a, space, b after the second. A no-break space not followed by a
        /// space is kept. Each pass shortens the string, so the recursion ends.
        /// </summary>
        private static string removeSpaces(string x)
        {
            if (x.IndexOf("\u00A0 ") >= 0)
            {
                string _out = x.Replace("\u00A0 ", " ");
                return removeSpaces(_out);
            }
            else
            {
                return x;
            }
        }
    }

    /// <summary>
    /// Collects one person's zlecone and wykonane texts in append order; the two lists are
    /// independent, so their counts can differ.
    /// </summary>
    public class personDesc
    {
        private List<string> _zlecone;
        private List<string> _wykonane;

        public personDesc()
        {
            _zlecone = new List<string>();
            _wykonane = new List<string>();
        }

        public void addZlecone(string x)
        {
            _zlecone.Add(x);
        }

        public void addWykonane(string x)
        {
            _wykonane.Add(x);
        }
        /// <summary>
        /// Returns the stored list itself, so a caller's changes alter the person's texts.
        /// </summary>
        public List<string> zlecone
        {
            get
            {
                return _zlecone;
            }
        }
        public List<string> wykonane
        {
            get
            {
                return _wykonane;
            }
        }
    }
}
