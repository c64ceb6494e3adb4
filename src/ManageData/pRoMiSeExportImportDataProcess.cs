using System;
using System.Collections.Generic;
using System.Linq;

namespace pRoMiSe_ManageData_Class {
    /// <summary>
    /// Exports database tables to data files in Send, imports data files from Recv into the
    /// database, and writes DataSets that a caller passes straight into the database.
    /// </summary>
    public class pRoMiSeExportImportDataProcess {

        #region "Constant Variable"

        /// <summary>
        /// The library's database user. The settings hold only the server and the database name.
        /// </summary>
        public const string DB_USER = "pRoMiSeUser";
        public const string DB_PASSWORD = "pRoMiSePassword";

        string IPAddress;
        string DBName;
        int LoginRegionID;
        int LoginComputerID;
        string strManageDataDirectory;
        string strCurrentDirectory;
        int maxFileDayInBackupFolder;
        ProgramFor programFor;
        #endregion

        public pRoMiSeExportImportDataProcess(string ipAddress, string dbName, int regionID, int computerID, string manageDataDirectory, string currentDirectory, int maxFileDayInBackupFolder, ProgramFor programFor) {

            this.IPAddress = ipAddress;
            this.DBName = dbName;
            this.LoginRegionID = regionID;
            this.LoginComputerID = computerID;
            this.strManageDataDirectory = manageDataDirectory;
            this.strCurrentDirectory = currentDirectory;
            this.maxFileDayInBackupFolder = maxFileDayInBackupFolder;
            this.programFor = programFor;

        }

        #region "Setting File"

        /// <summary>
        /// Creates a missing settings file and adds a missing database or manage data node. The
        /// entries already there stay untouched.
        /// </summary>
        public static void CheckAndCreateXMLSettingConfig(string xmlFilePath) {

            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            bool isChanged = !System.IO.File.Exists(xmlFilePath);

            if (isChanged) {
                xmlDoc.AppendChild(xmlDoc.CreateElement("profile"));
            }
            else {
                xmlDoc.Load(xmlFilePath);
            }

            foreach (string nodeName in new string[] { pRoMiSe_ExportImportData_Class.GlobalVariable.XML_DATABASENODENAME, pRoMiSe_ExportImportData_Class.GlobalVariable.XML_MANAGEDATANODENAME }) {

                if (xmlDoc.DocumentElement[nodeName] == null) {

                    xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateElement(nodeName));
                    isChanged = true;

                }

            }

            if (isChanged) {
                xmlDoc.Save(xmlFilePath);
            }

        } //CheckAndCreateXMLSettingConfig

        #endregion

        #region "Exchange Folder"

        string FolderPath(string folderName) {
            return System.IO.Path.Combine(strManageDataDirectory, folderName);
        }

        /// <summary>
        /// Replaces a file of the same name at the destination.
        /// </summary>
        static void MoveFile(string sourceFileName, string destinationFileName) {

            if (System.IO.File.Exists(destinationFileName)) {
                System.IO.File.Delete(destinationFileName);
            }

            System.IO.File.Move(sourceFileName, destinationFileName);

        }

        /// <summary>
        /// Adds a line, with the time and the side, to the day's log file in the Log folder.
        /// </summary>
        void WriteLog(string message) {

            System.IO.File.AppendAllText(System.IO.Path.Combine(FolderPath(pRoMiSe_ExportImportData_Class.GlobalVariable.FOLDER_LOG), DateTime.Now.ToString("yyyyMMdd") + ".log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + programFor.ToString() + " " + message + Environment.NewLine);

        }

        /// <summary>
        /// Data files (*.xml) only; an imported file ends in .bak and does not count.
        /// </summary>
        public int NoOfFileInImportFolder() {
            return System.IO.Directory.GetFiles(FolderPath(pRoMiSe_ExportImportData_Class.GlobalVariable.FOLDER_RECEIVE), "*.xml").Length;
        }

        public List<ExportImportFile_Data> ListFileDetailInImportFolder(int regionID) {
            return ListFileDetailInFolder(pRoMiSe_ExportImportData_Class.GlobalVariable.FOLDER_RECEIVE, regionID);
        }

        public List<ExportImportFile_Data> ListFileDetailInExportFolder(int regionID) {
            return ListFileDetailInFolder(pRoMiSe_ExportImportData_Class.GlobalVariable.FOLDER_SEND, regionID);
        }

        /// <summary>
        /// The data files of regionID in the folder, in file-name order. A name that does not
        /// follow DataTypeID_RegionID_ComputerID_yyyyMMddHHmmss.xml is left out.
        /// </summary>
        List<ExportImportFile_Data> ListFileDetailInFolder(string folderName, int regionID) {

            List<ExportImportFile_Data> fileList = new List<ExportImportFile_Data>();

            foreach (string filePath in System.IO.Directory.GetFiles(FolderPath(folderName), "*.xml").OrderBy(f => f, StringComparer.Ordinal)) {

                string[] namePart = System.IO.Path.GetFileNameWithoutExtension(filePath).Split('_');
                int dataTypeID, fileRegionID = 0, computerID = 0;
                DateTime fileTime;

                if (namePart.Length != 4 || !int.TryParse(namePart[0], out dataTypeID) || !int.TryParse(namePart[1], out fileRegionID) || !int.TryParse(namePart[2], out computerID)
                    || !DateTime.TryParseExact(namePart[3], "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out fileTime) || fileRegionID != regionID) {
                    continue;
                }

                System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                fileList.Add(new ExportImportFile_Data { FileName = fileInfo.Name, DataTypeID = dataTypeID, RegionID = fileRegionID, ComputerID = computerID, FileSize = fileInfo.Length, FileDate = fileInfo.LastWriteTime });

            }

            return fileList;

        } //ListFileDetailInFolder

        /// <summary>
        /// Moves the .bak files of Send and Recv into Backup, then deletes the Backup files last
        /// written more than maxFileDayInBackupFolder days ago.
        /// </summary>
        public void MoveBAKFileFromSendReceiveToBackupFolder(string manageDataDirectory) {

            string backupFolder = System.IO.Path.Combine(manageDataDirectory, pRoMiSe_ExportImportData_Class.GlobalVariable.FOLDER_BACKUP);

            foreach (string folderName in new string[] { pRoMiSe_ExportImportData_Class.GlobalVariable.FOLDER_SEND, pRoMiSe_ExportImportData_Class.GlobalVariable.FOLDER_RECEIVE }) {

                foreach (string filePath in System.IO.Directory.GetFiles(System.IO.Path.Combine(manageDataDirectory, folderName), "*.bak")) {
                    MoveFile(filePath, System.IO.Path.Combine(backupFolder, System.IO.Path.GetFileName(filePath)));
                }

            }

            foreach (string filePath in System.IO.Directory.GetFiles(backupFolder)) {

                if (System.IO.File.GetLastWriteTime(filePath) < DateTime.Now.AddDays(-maxFileDayInBackupFolder)) {
                    System.IO.File.Delete(filePath);
                }

            }

        } //MoveBAKFileFromSendReceiveToBackupFolder

        #endregion

        #region "Database"

        MySql.Data.MySqlClient.MySqlConnection NewConnection() {
            return new MySql.Data.MySqlClient.MySqlConnection("Server=" + IPAddress + ";Database=" + DBName + ";User ID=" + DB_USER + ";Password=" + DB_PASSWORD + ";SslMode=None");
        }

        /// <summary>
        /// One TransferDataType_Data per ID of the comma list, in the list's order. Throws for an
        /// ID that is not a number or not in TransferDataType.
        /// </summary>
        List<TransferDataType_Data> ReadDataTypeDetail(string dataTypeIDs) {

            List<TransferDataType_Data> dataTypeList = new List<TransferDataType_Data>();
            string[] strDataTypeIDs = dataTypeIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            if (strDataTypeIDs.Length == 0) {
                return dataTypeList;
            }

            using (MySql.Data.MySqlClient.MySqlConnection conn = NewConnection()) {

                conn.Open();

                foreach (string strDataTypeID in strDataTypeIDs) {

                    int dataTypeID;

                    if (!int.TryParse(strDataTypeID.Trim(), out dataTypeID)) {
                        throw new ArgumentException("DataTypeID '" + strDataTypeID.Trim() + "' is not a number.");
                    }

                    MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand("SELECT DataTypeName, TableNames FROM TransferDataType WHERE DataTypeID = @DataTypeID", conn);
                    cmd.Parameters.AddWithValue("@DataTypeID", dataTypeID);

                    using (MySql.Data.MySqlClient.MySqlDataReader reader = cmd.ExecuteReader()) {

                        if (!reader.Read()) {
                            throw new ArgumentException("DataTypeID " + dataTypeID + " is not in TransferDataType.");
                        }

                        dataTypeList.Add(new TransferDataType_Data { DataTypeID = dataTypeID, DataTypeName = reader.GetString(0), TableNames = reader.GetString(1) });

                    }

                }

            }

            return dataTypeList;

        } //ReadDataTypeDetail

        /// <summary>
        /// Returns false with resultCode telling which ID or what failed; true with an empty
        /// resultCode.
        /// </summary>
        public bool ListDataTypeDetail(ref string resultCode, ref List<TransferDataType_Data> dataTypeList, string dataTypeIDs) {

            try {

                dataTypeList = ReadDataTypeDetail(dataTypeIDs);

            }
            catch (Exception ex) {

                resultCode = ex.Message;
                return false;

            }

            resultCode = "";
            return true;
        }

        /// <summary>
        /// Writes every table of each data type into one data file in Send, with its schema.
        /// </summary>
        public void ScheduleExportData(string dataTypeIDs) {

            using (MySql.Data.MySqlClient.MySqlConnection conn = NewConnection()) {

                foreach (TransferDataType_Data dataType in ReadDataTypeDetail(dataTypeIDs)) {

                    System.Data.DataSet dsExport = new System.Data.DataSet();

                    foreach (string tableName in dataType.TableNames.Split(',')) {
                        new MySql.Data.MySqlClient.MySqlDataAdapter("SELECT * FROM `" + tableName.Trim() + "`", conn).Fill(dsExport, tableName.Trim());
                    }

                    string fileName = dataType.DataTypeID + "_" + LoginRegionID + "_" + LoginComputerID + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml";
                    dsExport.WriteXml(System.IO.Path.Combine(FolderPath(pRoMiSe_ExportImportData_Class.GlobalVariable.FOLDER_SEND), fileName), System.Data.XmlWriteMode.WriteSchema);
                    WriteLog("Exported data type " + dataType.DataTypeID + " (" + dataType.DataTypeName + ") to " + fileName);

                }

            }

        } //ScheduleExportData

        /// <summary>
        /// Writes each table into the database table of the same name, a REPLACE INTO per row, all
        /// in one transaction: a DataSet that fails leaves nothing behind.
        /// </summary>
        static void WriteDataSetToDatabase(MySql.Data.MySqlClient.MySqlConnection conn, System.Data.DataSet dsImportData) {

            MySql.Data.MySqlClient.MySqlTransaction trans = conn.BeginTransaction();

            try {

                foreach (System.Data.DataTable dtImport in dsImportData.Tables) {

                    string[] paramNames = Enumerable.Range(0, dtImport.Columns.Count).Select(i => "@p" + i).ToArray();
                    MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand("REPLACE INTO `" + dtImport.TableName + "` (" +
                        string.Join(",", dtImport.Columns.Cast<System.Data.DataColumn>().Select(c => "`" + c.ColumnName + "`")) + ") VALUES (" + string.Join(",", paramNames) + ")", conn, trans);

                    foreach (System.Data.DataRow row in dtImport.Rows) {

                        cmd.Parameters.Clear();

                        for (int i = 0; i < paramNames.Length; i++) {
                            cmd.Parameters.AddWithValue(paramNames[i], row[i]);
                        }

                        cmd.ExecuteNonQuery();

                    }

                }

                trans.Commit();

            }
            catch {

                trans.Rollback();
                throw;

            }

        } //WriteDataSetToDatabase

        #endregion

        #region "Import Data"

        /// <summary>
        /// Imports every data file in Recv in file-name order, or only importFileName. An imported
        /// file is renamed to end in .bak; a file that fails is moved to Error and the call throws.
        /// </summary>
        public void ImportDataFromReceiveFolder(string importFileName, ref bool isRestartProgram) {

            string receiveFolder = FolderPath(pRoMiSe_ExportImportData_Class.GlobalVariable.FOLDER_RECEIVE);
            string[] importFiles;

            if ((importFileName ?? "") == "") {

                importFiles = System.IO.Directory.GetFiles(receiveFolder, "*.xml").OrderBy(f => f, StringComparer.Ordinal).ToArray();

            }
            else {

                importFiles = new string[] { System.IO.Path.Combine(receiveFolder, importFileName) };

                if (!System.IO.File.Exists(importFiles[0])) {
                    throw new System.IO.FileNotFoundException("Import file " + importFileName + " is not in " + receiveFolder + ".", importFiles[0]);
                }

            }

            foreach (string filePath in importFiles) {

                string fileName = System.IO.Path.GetFileName(filePath);

                try {

                    System.Data.DataSet dsImport = new System.Data.DataSet();
                    dsImport.ReadXml(filePath);

                    using (MySql.Data.MySqlClient.MySqlConnection conn = NewConnection()) {

                        conn.Open();
                        WriteDataSetToDatabase(conn, dsImport);

                    }

                }
                catch (Exception ex) {

                    MoveFile(filePath, System.IO.Path.Combine(FolderPath(pRoMiSe_ExportImportData_Class.GlobalVariable.FOLDER_ERROR), fileName));
                    WriteLog("Import of " + fileName + " failed, moved to " + pRoMiSe_ExportImportData_Class.GlobalVariable.FOLDER_ERROR + ": " + ex.Message);
                    throw new Exception("Import of " + fileName + " failed: " + ex.Message, ex);

                }

                MoveFile(filePath, filePath + ".bak");
                WriteLog("Imported " + fileName);
                isRestartProgram = true;

            }

        } //ImportDataFromReceiveFolder

        /// <summary>
        /// Writes the DataSet through the caller's connection, opening it when it is closed and
        /// closing only what it opened. A database error is thrown.
        /// </summary>
        public void DirectImportDataSetToDatabase(MySql.Data.MySqlClient.MySqlConnection importConn, int fromShopID, int destinationShopID, System.Data.DataSet dsImportData, ref string resultCode) {

            bool isOpened = importConn.State == System.Data.ConnectionState.Closed;

            if (isOpened) {
                importConn.Open();
            }

            try {

                WriteDataSetToDatabase(importConn, dsImportData);

            }
            finally {

                if (isOpened) {
                    importConn.Close();
                }

            }

            WriteLog("Direct import from shop " + fromShopID + " to shop " + destinationShopID + ": " +
                string.Join(", ", dsImportData.Tables.Cast<System.Data.DataTable>().Select(dt => dt.TableName + " " + dt.Rows.Count + " rows")));
            resultCode = "";

        } //DirectImportDataSetToDatabase

        #endregion

    } //pRoMiSeExportImportDataProcess

} //pRoMiSe_ManageData_Class
