/*
 * Gives each test its own temporary folder holding a settings file for region 2 and computer 3,
 * with the exchange folder at Data inside it. Helpers run scalar SQL on the shared promise
 * database, reset it, list exchange files and build DataTables from flat value lists. Dispose
 * deletes the folder, so files never carry over between tests; the database is only reset where
 * ResetDatabase is called.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using MySql.Data.MySqlClient;
using pRoMiSe_ManageData_Class;

// The facade keeps its settings in static fields, and the tests share one database.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace pRoMiSe_ExportImportData_Class.Tests {
    /// <summary>
    /// A temporary folder with a settings file (RegionID 2, ComputerID 3) whose exchange folder
    /// lies inside it, and the database in a known state.
    /// </summary>
    public abstract class TestSetting : IDisposable {

        protected readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        protected string SettingPath => Path.Combine(folder, "pRoMiSeManageDataSetting.xml");
        /// <summary>
        /// Passed by ref to the facade and used as the assertion message.
        /// </summary>
        protected string resultCode = null;

        protected TestSetting() {
            Directory.CreateDirectory(folder);
            WriteSetting("2", "1,2");
        }

        public void Dispose() {
            Directory.Delete(folder, true);
        }

        protected void WriteSetting(string regionID, string exportDataType) {
            // RegionID and ExportDataType come from the arguments, and the exchange directory
            // points inside the temporary folder.
            File.WriteAllText(SettingPath, "<profile><FrontDataSetting><IPAddress>127.0.0.1</IPAddress><DBName>promise</DBName><ComputerID>3</ComputerID></FrontDataSetting>" +
                "<ManageDataSetting><RegionID>" + regionID + "</RegionID><ExchangeDirectory>" + Exchange("") + "</ExchangeDirectory><MaxFileDayInBackup>60</MaxFileDayInBackup>" +
                "<ExportDataType>" + exportDataType + "</ExportDataType></ManageDataSetting></profile>");
        }

        protected string Exchange(string path) {
            return Path.Combine(folder, "Data", path);
        }

        protected string[] FileNames(string folderName, string pattern = "*") {
            string[] names = Array.ConvertAll(Directory.GetFiles(Exchange(folderName), pattern), Path.GetFileName);
            // Ordinal sorting gives an order that does not depend on culture or file system, so
            // tests can compare whole arrays.
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }

        public static MySqlConnection Connection() {
            return new MySqlConnection("Server=127.0.0.1;Database=promise;User ID=" + pRoMiSeExportImportDataProcess.DB_USER + ";Password=" + pRoMiSeExportImportDataProcess.DB_PASSWORD + ";SslMode=None");
        }

        protected static object Sql(string sql, params object[] values) {
            using (MySqlConnection conn = Connection()) {
                conn.Open();
                MySqlCommand cmd = new MySqlCommand(sql, conn);
                for (int i = 0; i < values.Length; i++) {
                    cmd.Parameters.AddWithValue("@" + i, values[i]);
                }
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Two members and one prepaid card, and nothing else.
        /// </summary>
        protected static void ResetDatabase() {
            foreach (string table in new[] { "Members", "MemberUserDefineValue", "HistoryOfChangeMemberCode", "PrepaidCardInfo" }) {
                Sql("DELETE FROM " + table);
            }
            // The inserts give no column list, so the values rely on each table's column order.
            Sql("INSERT INTO Members VALUES (@0, @1, @2, @3), (@4, @5, @6, @7)", 1, "M001", "Ann", 1, 2, "M002", "Bob", 1);
            Sql("INSERT INTO PrepaidCardInfo VALUES (@0, @1, @2, @3)", 7, "C007", 50.5m, 1);
        }

        /// <summary>
        /// A table whose rows are the values taken a column count at a time.
        /// </summary>
        protected static DataTable Table(string tableName, string columns, params object[] values) {
            DataTable table = new DataTable(tableName);
            foreach (string column in columns.Split(',')) {
                table.Columns.Add(column);
            }
            // Columns added by name are string typed. Values are cut into rows of column-count
            // length, so "MemberID,MemberName", 5, "Eve" gives one row; a count that is not a
            // multiple makes ArraySegment throw.
            for (int i = 0; i < values.Length; i += table.Columns.Count) {
                table.Rows.Add(new ArraySegment<object>(values, i, table.Columns.Count).ToArray());
            }
            return table;
        }

    } //TestSetting

} //pRoMiSe_ExportImportData_Class.Tests
