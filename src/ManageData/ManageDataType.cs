namespace pRoMiSe_ManageData_Class {
    /// <summary>
    /// The side of the exchange that runs the process. It is written in each log line.
    /// </summary>
    public enum ProgramFor {
        HQ,
        Branch
    }

    /// <summary>
    /// A data file in an exchange folder, named DataTypeID_RegionID_ComputerID_yyyyMMddHHmmss.xml.
    /// </summary>
    public class ExportImportFile_Data {
        public string FileName;
        public int DataTypeID;
        public int RegionID;
        public int ComputerID;
        public long FileSize;
        public System.DateTime FileDate;
    }

    /// <summary>
    /// A row of TransferDataType: TableNames is the comma list of the tables that the type moves.
    /// </summary>
    public class TransferDataType_Data {
        public int DataTypeID;
        public string DataTypeName;
        public string TableNames;
    }

} //pRoMiSe_ManageData_Class
