/*
 * Holds fixed names: two XML settings file names, the two XML sections that settings are read from
 * and written to, and the five subfolder names created under the exchange directory.
 */
namespace pRoMiSe_ExportImportData_Class {
    sealed class GlobalVariable {

        public const string XML_FRONT_FILENAME = "pRoMiSeFrontRes.xml";
        public const string XML_MANAGEDATA_FILENAME = "pRoMiSeManageDataSetting.xml";

        public const string XML_DATABASENODENAME = "FrontDataSetting";
        public const string XML_MANAGEDATANODENAME = "ManageDataSetting";

        /// <summary>
        /// These become child folder names of the exchange directory, joined with the platform
        /// separator.
        /// </summary>
        public const string FOLDER_SEND = "Send";
        public const string FOLDER_RECEIVE = "Recv";
        public const string FOLDER_BACKUP = "Backup";
        public const string FOLDER_LOG = "Log";
        public const string FOLDER_ERROR = "Error";

    } //GlobalVariable class

} //pRoMiSe_ExportImportData_Class
