/*
 * Runs the library end to end on one machine, first as HQ and then as a branch. It writes a small
 * member DataSet straight into the database, lists the export data types, exports, and lists the
 * Send folder. It then copies the Send files into Recv, counts and lists them, and imports them.
 * Each call's bool result and resultCode are printed through Print, and every call reads the same
 * settings file.
 */
using System;
using System.Collections.Generic;
using pRoMiSe_ExportImportData_Class;
using pRoMiSe_ManageData_Class;

namespace pRoMiSe_ExportImportData_Example {
    /// <summary>
    /// The front program's part: HQ takes members in and exports them, and a branch imports what
    /// HQ sent. Run from example/, so that the settings file and its ExchangeDirectory are here.
    /// </summary>
    class Program {

        static void Main(string[] args) {

            // A relative default path resolves against the current directory, which is why the
            // program is run from example/.
            string xmlFilePath = args.Length > 0 ? args[0] : "pRoMiSeManageDataSetting.xml";
            string resultCode = "";

            // The process class's DataSet writer builds its REPLACE INTO from the table name and
            // the column names, so these must match the database table.
            System.Data.DataTable dtMember = new System.Data.DataTable("Members");
            dtMember.Columns.Add("MemberID", typeof(int));
            dtMember.Columns.Add("MemberCode");
            dtMember.Columns.Add("MemberName");
            dtMember.Rows.Add(101, "M101", "Alice");
            dtMember.Rows.Add(102, "M102", "Bruno");
            System.Data.DataSet dsMember = new System.Data.DataSet();
            dsMember.Tables.Add(dtMember);

            using (MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection("Server=127.0.0.1;Database=promise;User ID=" + pRoMiSeExportImportDataProcess.DB_USER + ";Password=" + pRoMiSeExportImportDataProcess.DB_PASSWORD + ";SslMode=None")) {

                conn.Open();
                // C# evaluates arguments left to right, so the call fills resultCode before Print
                // reads its third argument. The same holds for every Print below.
                Print("DirectImportMemberDataTableToDatabaseAtHQ", pRoMiSeExportImportData.DirectImportMemberDataTableToDatabaseAtHQ(conn, 2, dsMember, ref resultCode, xmlFilePath), resultCode);

            }

            List<TransferDataType_Data> dataTypeList = new List<TransferDataType_Data>();
            Print("ListExportDataTypeFromXML", pRoMiSeExportImportData.ListExportDataTypeFromXML(ref dataTypeList, ref resultCode, xmlFilePath), resultCode);

            foreach (TransferDataType_Data dataType in dataTypeList) {
                Console.WriteLine("  " + dataType.DataTypeID + " " + dataType.DataTypeName + ": " + dataType.TableNames);
            }

            // One list is reused for the Send listing and, later, the Recv listing. Each call
            // passes it by ref.
            List<ExportImportFile_Data> fileList = new List<ExportImportFile_Data>();
            Print("ExportDataFromHQ", pRoMiSeExportImportData.ExportDataFromHQ(ref resultCode, xmlFilePath), resultCode);
            Print("ListFileDetailInExportFolder", pRoMiSeExportImportData.ListFileDetailInExportFolder(ref fileList, xmlFilePath, ref resultCode), resultCode);
            PrintFiles(fileList);

            // The transfer between HQ and a branch is other software's work.
            foreach (string filePath in System.IO.Directory.GetFiles("ExampleData/Send", "*.xml")) {
                // The overwrite flag lets a rerun replace copies that an earlier run left in Recv.
                System.IO.File.Copy(filePath, "ExampleData/Recv/" + System.IO.Path.GetFileName(filePath), true);
            }

            int noOfFile = 0;
            // Only *.xml files are counted, so files already imported and renamed to .bak do not
            // add to noOfFile.
            Print("GetNoFileInImportFolder", pRoMiSeExportImportData.GetNoFileInImportFolder(ref noOfFile, xmlFilePath, ref resultCode), resultCode);
            Console.WriteLine("  " + noOfFile + " file(s)");
            Print("ListFileDetailInImportFolder", pRoMiSeExportImportData.ListFileDetailInImportFolder(ref fileList, xmlFilePath, ref resultCode), resultCode);
            PrintFiles(fileList);

            // Starts false; the import sets it true once a file has been imported.
            bool isRestartProgram = false;
            Print("ImportDataToBranch", pRoMiSeExportImportData.ImportDataToBranch(ref resultCode, ref isRestartProgram, "", xmlFilePath), resultCode);
            // GetFiles without a pattern lists every file, so imported files show here under their
            // .bak names.
            Console.WriteLine("  restart the program: " + isRestartProgram + "; in Recv: " + string.Join(", ", System.IO.Directory.GetFiles("ExampleData/Recv")));

        } //Main

        static void Print(string callName, bool result, string resultCode) {
            // The result code is appended only when it is not empty.
            Console.WriteLine(callName + ": " + result + (resultCode == "" ? "" : " " + resultCode));
        }

        static void PrintFiles(List<ExportImportFile_Data> fileList) {

            // An empty list prints nothing.
            foreach (ExportImportFile_Data file in fileList) {
                Console.WriteLine("  " + file.FileName + ": type " + file.DataTypeID + ", region " + file.RegionID + ", computer " + file.ComputerID + ", " + file.FileSize + " bytes, " + file.FileDate);
            }

        }

    } //Program

} //pRoMiSe_ExportImportData_Example
