// Stand-in for the Windows-only Microsoft ACE OLE DB provider, which Mono does not have: only the
// members that APP_JOB_DESC calls. The workbook is read by the NuGet package ExcelDataReader, and
// each worksheet is named as the Excel provider names it, its name followed by "$".
using System.Data.Common;
using System.IO;
using ExcelDataReader;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        private string _path;

        /* Surowe arkusze: wszystkie wiersze, takze pierwszy */
        internal DataSet sheets;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            _path = builder["Data Source"].ToString();
        }

        public void Open()
        {
            sheets = new DataSet();

            using (FileStream stream = File.OpenRead(_path))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    DataTable sheet = sheets.Tables.Add(reader.Name + "$");

                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];

                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] = reader.GetValue(i);
                        }

                        while (sheet.Columns.Count < values.Length)
                        {
                            sheet.Columns.Add(null, typeof(object));
                        }

                        sheet.Rows.Add(values);
                    }
                } while (reader.NextResult());
            }
        }

        public DataTable GetSchema(string collectionName)
        {
            DataTable dt = new DataTable(collectionName);
            dt.Columns.Add("TABLE_NAME");

            foreach (DataTable sheet in sheets.Tables)
            {
                dt.Rows.Add(sheet.TableName);
            }

            return dt;
        }

        public void ResetState() { }

        public void Close()
        {
            sheets = null;
        }
    }

    public class OleDbDataAdapter
    {
        private string _selectCommandText;
        private OleDbConnection _connection;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection connection)
        {
            _selectCommandText = selectCommandText;
            _connection = connection;
        }

        public DataTableMappingCollection TableMappings { get; } = new DataTableMappingCollection();

        /// <summary>
        /// Adds the sheet named in "select * from [NAME]" as one table; its first row gives the
        /// column names, an unnamed column is F1, F2, ... by position, and an empty cell is DBNull.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            int b = _selectCommandText.IndexOf('[') + 1;
            DataTable sheet = _connection.sheets.Tables[_selectCommandText.Substring(b, _selectCommandText.LastIndexOf(']') - b)];

            DataTableMapping mapping = DataTableMappingCollection.GetTableMappingBySchemaAction(TableMappings, "Table", "Table", MissingMappingAction.Passthrough);
            DataTable table = dataSet.Tables.Add(mapping.DataSetTable);

            for (int i = 0; i < sheet.Columns.Count; i++)
            {
                object header = sheet.Rows[0][i];
                table.Columns.Add(header == DBNull.Value ? "F" + (i + 1) : header.ToString());
            }

            for (int i = 1; i < sheet.Rows.Count; i++)
            {
                table.Rows.Add(sheet.Rows[i].ItemArray);
            }

            return table.Rows.Count;
        }
    }
}
