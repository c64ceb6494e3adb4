/*
 * Exposes static entry points that import, export, list and directly load data for a Branch or HQ
 * role. Most calls first run InitialExportImportVariableProperty, which reads connection and
 * folder settings from the given XML file into the static fields and creates the exchange folders.
 * Only then is a pRoMiSeExportImportDataProcess built from those fields and one operation
 * forwarded to it. The fields are shared by all calls and overwritten on each load. Every wrapper
 * returns a bool plus resultCode: empty text on success, the full exception text on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace pRoMiSe_ExportImportData_Class {
    public class pRoMiSeExportImportData {

        #region "Constant Variable"

        /// <summary>
        /// Replaced by a new Xml reader on every load and then pointed at that call's XML path.
        /// </summary>
        static AMS.Profile.Profile xmlProfile;

        static string strCurrentDirectory = "";
        static string strManageDataDirectory = "";

        /// <summary>
        /// These initial values hold only until the first settings load. After that, each field has
        /// the value read from XML or the fallback applied during loading; for example, an empty
        /// IPAddress gets the load's own default, not localhost.
        /// </summary>
        static string IPAddress = "localhost";
        static string DBName = "promise";
        static int LoginComputerID;
        static int LoginRegionID;
        static string strScheduleExportDataType = "";
        /// <summary>
        /// Stays 0 only until the first load, which sets it from MaxFileDayInBackup or to 60.
        /// </summary>
        static int maxFileDayInBackupFolder = 0;
        static int LoginLangID = 1;
        #endregion

        #region "Manage Data When Login"

        /// <summary>
        /// Returns the count from NoOfFileInImportFolder in Branch mode. If an exception occurs,
        /// noOfFile keeps whatever the caller passed in, so check the return value before reading
        /// it.
        /// </summary>
        public static bool GetNoFileInImportFolder(ref int noOfFile, string xmlFilePath, ref string resultCode) {

            try {

                InitialExportImportVariableProperty(xmlFilePath);

                pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess objManageData =
                    new pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess(IPAddress, DBName, LoginRegionID, LoginComputerID, strManageDataDirectory, strCurrentDirectory, maxFileDayInBackupFolder, pRoMiSe_ManageData_Class.ProgramFor.Branch);

                noOfFile = objManageData.NoOfFileInImportFolder();

            }
            catch (Exception ex) {

                // ex.ToString() keeps the exception type, message and stack trace, so resultCode
                // is never empty when false is returned here.
                resultCode = ex.ToString();
                return false;

            }

            // Cleared on success so text from an earlier failure stored in the same variable is
            // not left behind.
            resultCode = "";
            return true;
        }

        /// <summary>
        /// Loads settings and fills importFileList for the configured RegionID in Branch mode. On
        /// failure, the list reference stays as the caller passed it.
        /// </summary>
        public static bool ListFileDetailInImportFolder(ref List<pRoMiSe_ManageData_Class.ExportImportFile_Data> importFileList, string xmlFilePath, ref string resultCode) {

            try {

                InitialExportImportVariableProperty(xmlFilePath);

                pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess objManageData =
                    new pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess(IPAddress, DBName, LoginRegionID, LoginComputerID, strManageDataDirectory, strCurrentDirectory, maxFileDayInBackupFolder, pRoMiSe_ManageData_Class.ProgramFor.Branch);

                importFileList = objManageData.ListFileDetailInImportFolder(LoginRegionID);

            }
            catch (Exception ex) {

                resultCode = ex.ToString();
                return false;

            }

            resultCode = "";
            return true;
        }

        /// <summary>
        /// Works like the import listing, but fills exportFileList from
        /// ListFileDetailInExportFolder, again filtered by the RegionID from XML.
        /// </summary>
        public static bool ListFileDetailInExportFolder(ref List<pRoMiSe_ManageData_Class.ExportImportFile_Data> exportFileList, string xmlFilePath, ref string resultCode) {

            try {

                InitialExportImportVariableProperty(xmlFilePath);

                pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess objManageData =
                    new pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess(IPAddress, DBName, LoginRegionID, LoginComputerID, strManageDataDirectory, strCurrentDirectory, maxFileDayInBackupFolder, pRoMiSe_ManageData_Class.ProgramFor.Branch);

                exportFileList = objManageData.ListFileDetailInExportFolder(LoginRegionID);

            }
            catch (Exception ex) {

                resultCode = ex.ToString();
                return false;

            }

            resultCode = "";
            return true;
        }

        #endregion

        #region "Import Data"

        /// <summary>
        /// Shared body of the four import overloads. It loads settings, builds the process object
        /// for the requested role, calls MoveBAKFileFromSendReceiveToBackupFolder on the exchange
        /// directory, then imports. isRestartProgram keeps its incoming value if an earlier step
        /// throws.
        /// </summary>
        static bool ImportData(ref string resultCode, ref bool isRestartProgram, string importFileName, string xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor programHQOrBranch) {

            try {

                InitialExportImportVariableProperty(xmlFilePath);

                pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess objManageData =
                new pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess(IPAddress, DBName, LoginRegionID, LoginComputerID, strManageDataDirectory, strCurrentDirectory, maxFileDayInBackupFolder, programHQOrBranch);

                // Runs before the import, so if this step throws, no import is attempted and false
                // is returned.
                objManageData.MoveBAKFileFromSendReceiveToBackupFolder(strManageDataDirectory);

                objManageData.ImportDataFromReceiveFolder(importFileName, ref isRestartProgram);

            }
            catch (Exception ex) {

                resultCode = ex.ToString();
                return false;

            }

            resultCode = "";
            return true;
        }

        /// <summary>
        /// Passes an empty file name and keeps the restart flag in a local, so the caller never
        /// sees it.
        /// </summary>
        public static bool ImportDataToBranch(ref string resultCode, string xmlFilePath) {
            bool isRestartProgram = false;
            return ImportData(ref resultCode, ref isRestartProgram, "", xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor.Branch);
        }

        public static bool ImportDataToHQ(ref string resultCode, string xmlFilePath) {
            bool isRestartProgram = false;
            return ImportData(ref resultCode, ref isRestartProgram, "", xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor.HQ);
        }

        /// <summary>
        /// Lets the caller name one file and read back the restart flag after
        /// ImportDataFromReceiveFolder has had the chance to set it.
        /// </summary>
        public static bool ImportDataToBranch(ref string resultCode, ref bool isRestartProgram, string importFileName, string xmlFilePath) {
            return ImportData(ref resultCode, ref isRestartProgram, importFileName, xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor.Branch);
        }

        public static bool ImportDataToHQ(ref string resultCode, ref bool isRestartProgram, string importFileName, string xmlFilePath) {
            return ImportData(ref resultCode, ref isRestartProgram, importFileName, xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor.HQ);
        }

        #endregion

        #region "Export Data"

        /// <summary>
        /// Shared body of the export overloads. It follows the same order as import: load settings,
        /// build the process object, call MoveBAKFileFromSendReceiveToBackupFolder, then
        /// ScheduleExportData.
        /// </summary>
        static bool ExportData(ref string resultCode, string exportSpecificDataType, string xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor programHQOrBranch) {

            try {

                InitialExportImportVariableProperty(xmlFilePath);

                pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess objManageData =
                                    new pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess(IPAddress, DBName, LoginRegionID, LoginComputerID, strManageDataDirectory, strCurrentDirectory, maxFileDayInBackupFolder, programHQOrBranch);

                objManageData.MoveBAKFileFromSendReceiveToBackupFolder(strManageDataDirectory);

                // Null and empty both select the ExportDataType value read from XML. A string of
                // spaces is not empty, so it is passed through unchanged.
                if ((exportSpecificDataType ?? "") == "") {

                    objManageData.ScheduleExportData(strScheduleExportDataType);

                }
                else {

                    objManageData.ScheduleExportData(exportSpecificDataType);

                }

            }
            catch (Exception ex) {

                resultCode = ex.ToString();
                return false;

            }

            resultCode = "";
            return true;

        } //ExportData

        public static bool ExportDataFromBranch(ref string resultCode, string exportDataType, string xmlFilePath) {
            return ExportData(ref resultCode, exportDataType, xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor.Branch);
        }

        public static bool ExportDataFromHQ(ref string resultCode, string exportDataType, string xmlFilePath) {
            return ExportData(ref resultCode, exportDataType, xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor.HQ);
        }

        /// <summary>
        /// Overloads without a type pass an empty string, so ExportData falls back to the XML
        /// ExportDataType value.
        /// </summary>
        public static bool ExportDataFromBranch(ref string resultCode, string xmlFilePath) {
            return ExportData(ref resultCode, "", xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor.Branch);
        }

        public static bool ExportDataFromHQ(ref string resultCode, string xmlFilePath) {
            return ExportData(ref resultCode, "", xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor.HQ);
        }

        #endregion

        #region "List Export Type From XML File"

        /// <summary>
        /// Always builds the process object in HQ mode. Unlike the other wrappers, it returns the
        /// result of ListDataTypeDetail directly and leaves resultCode as that call set it, instead
        /// of clearing it.
        /// </summary>
        public static bool ListExportDataTypeFromXML(ref List<pRoMiSe_ManageData_Class.TransferDataType_Data> exportDataTypeList, ref string resultCode, string xmlFilePath) {

            try {

                InitialExportImportVariableProperty(xmlFilePath);

                pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess objManageData =
                new pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess(IPAddress, DBName, LoginRegionID, LoginComputerID, strManageDataDirectory, strCurrentDirectory, maxFileDayInBackupFolder, pRoMiSe_ManageData_Class.ProgramFor.HQ);

                return objManageData.ListDataTypeDetail(ref resultCode, ref exportDataTypeList, strScheduleExportDataType);

            }
            catch (Exception ex) {

                resultCode = ex.ToString();
                return false;

            }

        }

        #endregion

        /// <summary>
        /// Must run before any process object is built, because every constructor argument comes
        /// from the fields set here. It reads two XML sections, applies fallbacks, records the
        /// working directory and creates the exchange folder tree.
        /// </summary>
        private static void InitialExportImportVariableProperty(string xmlFilePath) {

            xmlProfile = new AMS.Profile.Xml();

            // Runs before the reader is bound to the path and before any value is read from it.
            pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess.CheckAndCreateXMLSettingConfig(xmlFilePath);

            xmlProfile.Name = xmlFilePath;

            IPAddress = xmlProfile.GetValue(GlobalVariable.XML_DATABASENODENAME, "IPAddress", "192.168.0.1").Trim();
            DBName = xmlProfile.GetValue(GlobalVariable.XML_DATABASENODENAME, "DBName", "promise").Trim();
            // ComputerID uses the integer overload of GetValue, with 1 as the default.
            LoginComputerID = xmlProfile.GetValue(GlobalVariable.XML_DATABASENODENAME, "ComputerID", 1);

            // RegionID is read as text and converted. A non-numeric value makes ToInteger throw,
            // which ends the load and sends the calling wrapper to its catch, returning false.
            LoginRegionID = Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(xmlProfile.GetValue(GlobalVariable.XML_MANAGEDATANODENAME, "RegionID", "1"));
            strManageDataDirectory = xmlProfile.GetValue(GlobalVariable.XML_MANAGEDATANODENAME, "ExchangeDirectory", "C:\\pRoMiSeData").Trim();

            // The empty default makes a missing key fall into the non-numeric branch below.
            string tmpMaxFileDay = xmlProfile.GetValue(GlobalVariable.XML_MANAGEDATANODENAME, "MaxFileDayInBackup", "");

            // Example: "30" gives 30, while a missing, empty or "abc" value gives 60, and 60 is
            // written back under MaxFileDayInBackup so later loads find a number.
            if (Microsoft.VisualBasic.Information.IsNumeric(tmpMaxFileDay)) {
                maxFileDayInBackupFolder = Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(tmpMaxFileDay);
            }
            else {
                maxFileDayInBackupFolder = 60;
                xmlProfile.SetValue(GlobalVariable.XML_MANAGEDATANODENAME, "MaxFileDayInBackup", maxFileDayInBackupFolder);
            }

            strScheduleExportDataType = xmlProfile.GetValue(GlobalVariable.XML_MANAGEDATANODENAME, "ExportDataType", "");

            // A value that is present but all spaces gets past the GetValue default. These checks
            // apply the defaults again in that case.
            if (IPAddress.Trim() == "") {
                IPAddress = "192.168.0.1";
            }

            if (DBName.Trim() == "") {
                DBName = "promise";
            }

            // A stored 0 becomes 1 here; negative IDs pass through unchanged.
            if (LoginRegionID == 0) {
                LoginRegionID = 1;
            }

            if (LoginComputerID == 0) {
                LoginComputerID = 1;
            }

            if (strManageDataDirectory.Trim() == "") {
                strManageDataDirectory = "C:\\pRoMiSeData\\";
            }

            // Uses the process working directory at call time, not the XML location, with a
            // trailing separator; for example, C:\App becomes C:\App\.
            strCurrentDirectory = System.Environment.CurrentDirectory + System.IO.Path.DirectorySeparatorChar.ToString();

            // Runs on every load, after the fallbacks, so the folder tree exists under whichever
            // directory was settled on before a process object is given that directory.
            GlobalUtil.CreateManageDataFolder(strManageDataDirectory);

        } //InitialExportImportVariableProperty

        /// <summary>
        /// Wraps a copy of a single table as "Members", so the caller's table stays unchanged.
        /// </summary>
        public static bool DirectImportMemberDataTableToDatabaseAtBranch(MySql.Data.MySqlClient.MySqlConnection importConn, int shopID, System.Data.DataTable dtMemberData, ref string resultCode, string xmlFilePath) {

            // A DataTable can belong to only one DataSet, so adding the copy here avoids taking
            // the caller's table out of its own set.
            System.Data.DataSet dsMem = new System.Data.DataSet();
            System.Data.DataTable dtTmp = dtMemberData.Copy();
            dtTmp.TableName = "Members";
            dsMem.Tables.Add(dtTmp);

            // Forwards to the DataSet overload, which finds the table by the name Members and
            // copies it again.
            return DirectImportMemberDataTableToDatabaseAtBranch(importConn, shopID, dsMem, ref resultCode, xmlFilePath);

        } //DirectImportMemberDataTableToDatabaseAtBranch

        /// <summary>
        /// Builds a new DataSet with up to three tables under fixed names and imports it in Branch
        /// mode. Example: input tables X and HistoryOfChangeMemberCode produce copies named Members
        /// (from X) and HistoryOfChangeMemberCode.
        /// </summary>
        public static bool DirectImportMemberDataTableToDatabaseAtBranch(MySql.Data.MySqlClient.MySqlConnection importConn, int shopID, System.Data.DataSet dsImportData, ref string resultCode, string xmlFilePath) {

            // An empty DataSet counts as success without loading settings or using the connection.
            if (dsImportData.Tables.Count == 0) {

                resultCode = "";
                return true;

            }

            System.Data.DataSet dsMem = new System.Data.DataSet();
            System.Data.DataTable dtTmp;

            // Without a Members table, the first table is taken whatever its name and renamed
            // Members.
            if (dsImportData.Tables.Contains("Members")) {
                dtTmp = dsImportData.Tables["Members"].Copy();
            }
            else {
                dtTmp = dsImportData.Tables[0].Copy();
            }

            dtTmp.TableName = "Members";
            dsMem.Tables.Add(dtTmp);

            // Optional tables are added only when present, each as its own copy under its original
            // name.
            if (dsImportData.Tables.Contains("MemberUserDefineValue")) {

                dtTmp = dsImportData.Tables["MemberUserDefineValue"].Copy();
                dtTmp.TableName = "MemberUserDefineValue";
                dsMem.Tables.Add(dtTmp);

            }

            if (dsImportData.Tables.Contains("HistoryOfChangeMemberCode")) {

                dtTmp = dsImportData.Tables["HistoryOfChangeMemberCode"].Copy();
                dtTmp.TableName = "HistoryOfChangeMemberCode";
                dsMem.Tables.Add(dtTmp);

            }

            // Branch mode sends 1 as fromShopID and the given shopID as the destination; the HQ
            // variant swaps these two roles.
            return DirectImportDataTableToDatabase(importConn, 1, shopID, dsMem, ref resultCode, xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor.Branch);

        } //DirectImportMemberDataTableToDatabaseAtBranch

        /// <summary>
        /// Does the same reshaping as the Branch variant, but runs in HQ mode with the caller's
        /// fromShopID as the source and 1 as the destination.
        /// </summary>
        public static bool DirectImportMemberDataTableToDatabaseAtHQ(MySql.Data.MySqlClient.MySqlConnection importConn, int fromShopID, System.Data.DataSet dsImportData, ref string resultCode, string xmlFilePath) {

            if (dsImportData.Tables.Count == 0) {

                resultCode = "";
                return true;

            }

            System.Data.DataSet dsMem = new System.Data.DataSet();
            System.Data.DataTable dtTmp;

            if (dsImportData.Tables.Contains("Members")) {
                dtTmp = dsImportData.Tables["Members"].Copy();
            }
            else {
                dtTmp = dsImportData.Tables[0].Copy();
            }

            dtTmp.TableName = "Members";
            dsMem.Tables.Add(dtTmp);

            if (dsImportData.Tables.Contains("MemberUserDefineValue")) {

                dtTmp = dsImportData.Tables["MemberUserDefineValue"].Copy();
                dtTmp.TableName = "MemberUserDefineValue";
                dsMem.Tables.Add(dtTmp);

            }

            if (dsImportData.Tables.Contains("HistoryOfChangeMemberCode")) {

                dtTmp = dsImportData.Tables["HistoryOfChangeMemberCode"].Copy();
                dtTmp.TableName = "HistoryOfChangeMemberCode";
                dsMem.Tables.Add(dtTmp);

            }

            return DirectImportDataTableToDatabase(importConn, fromShopID, 1, dsMem, ref resultCode, xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor.HQ);

        } //DirectImportMemberDataTableToDatabaseAtHQ

        /// <summary>
        /// Sends only one table, named PrepaidCardInfo, taken by that name or else from the first
        /// table; any other tables in the input are ignored.
        /// </summary>
        public static bool DirectImportPrepaidInfoDataTableToDatabaseAtBranch(MySql.Data.MySqlClient.MySqlConnection importConn, int shopID, System.Data.DataSet dsImportData, ref string resultCode, string xmlFilePath) {

            if (dsImportData.Tables.Count == 0) {

                resultCode = "";
                return true;

            }

            System.Data.DataSet dsMem = new System.Data.DataSet();
            System.Data.DataTable dtTmp;

            if (dsImportData.Tables.Contains("PrepaidCardInfo")) {
                dtTmp = dsImportData.Tables["PrepaidCardInfo"].Copy();
            }
            else {
                dtTmp = dsImportData.Tables[0].Copy();
            }

            dtTmp.TableName = "PrepaidCardInfo";
            dsMem.Tables.Add(dtTmp);

            // Uses the same shop arguments as the Branch member import: 1 as the source and shopID
            // as the destination.
            return DirectImportDataTableToDatabase(importConn, 1, shopID, dsMem, ref resultCode, xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor.Branch);

        } //DirectImportPrepaidInfoDataTableToDatabaseAtBranch

        /// <summary>
        /// HQ counterpart: fromShopID is the source and 1 is the destination.
        /// </summary>
        public static bool DirectImportPrepaidInfoDataTableToDatabaseAtHQ(MySql.Data.MySqlClient.MySqlConnection importConn, int fromShopID, System.Data.DataSet dsImportData, ref string resultCode, string xmlFilePath) {

            if (dsImportData.Tables.Count == 0) {

                resultCode = "";
                return true;

            }

            System.Data.DataSet dsMem = new System.Data.DataSet();
            System.Data.DataTable dtTmp;

            if (dsImportData.Tables.Contains("PrepaidCardInfo")) {
                dtTmp = dsImportData.Tables["PrepaidCardInfo"].Copy();
            }
            else {
                dtTmp = dsImportData.Tables[0].Copy();
            }

            dtTmp.TableName = "PrepaidCardInfo";
            dsMem.Tables.Add(dtTmp);

            return DirectImportDataTableToDatabase(importConn, fromShopID, 1, dsMem, ref resultCode, xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor.HQ);

        } //DirectImportPrepaidInfoDataTableToDatabaseAtHQ


        /// <summary>
        /// Common end point of the direct imports. It loads settings from xmlFilePath, builds the
        /// process object for the given role, and passes it the caller's connection and the
        /// reshaped DataSet. This method neither opens nor closes the connection.
        /// </summary>
        static bool DirectImportDataTableToDatabase(MySql.Data.MySqlClient.MySqlConnection importConn, int fromShopID, int destinationShopID, System.Data.DataSet dsImportData, ref string resultCode, string xmlFilePath, pRoMiSe_ManageData_Class.ProgramFor programHQOrBranch) {

            try {

                 InitialExportImportVariableProperty(xmlFilePath);

                pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess objManageData =
                new pRoMiSe_ManageData_Class.pRoMiSeExportImportDataProcess(IPAddress, DBName, LoginRegionID, LoginComputerID, strManageDataDirectory, strCurrentDirectory, maxFileDayInBackupFolder, programHQOrBranch);
                // Settings loaded above supply the process object's directories and IDs, while the
                // shop IDs and connection come straight from the caller.
                objManageData.DirectImportDataSetToDatabase(importConn, fromShopID, destinationShopID, dsImportData, ref resultCode);
            }
            catch (Exception ex) {

                resultCode = ex.ToString();
                return false;

            }

            resultCode = "";
            return true;

        } //DirectImportDataTableToDatabase

    } //pRoMiSeExportImportData

} //namespace pRoMiSe_ExportImportData_Class
