/*
 * Makes sure an exchange directory and its five fixed subfolders exist, creating any that are
 * missing and leaving existing ones as they are, so it can run on every settings load. Each
 * subfolder path is the root, the platform separator and a name from GlobalVariable; for example,
 * C:\pRoMiSeData with Send gives C:\pRoMiSeData\Send.
 */
namespace pRoMiSe_ExportImportData_Class {
    sealed class GlobalUtil {

        public static void CreateManageDataFolder(string strPathName) {

            string tmpFolderName;

            // The root is handled first. Errors from the file system, such as a malformed path or
            // missing rights, are not caught here and pass to the caller.
            if (!System.IO.Directory.Exists(strPathName)) {

                System.IO.Directory.CreateDirectory(strPathName);

            }

            // The same check-then-create step repeats for Send, Recv, Backup, Log and Error,
            // reusing one temporary path variable.
            tmpFolderName = strPathName + System.IO.Path.DirectorySeparatorChar.ToString() + GlobalVariable.FOLDER_SEND;
            if (!System.IO.Directory.Exists(tmpFolderName)) {

                System.IO.Directory.CreateDirectory(tmpFolderName);

            }

            tmpFolderName = strPathName + System.IO.Path.DirectorySeparatorChar.ToString() + GlobalVariable.FOLDER_RECEIVE;
            if (!System.IO.Directory.Exists(tmpFolderName)) {

                System.IO.Directory.CreateDirectory(tmpFolderName);

            }

            tmpFolderName = strPathName + System.IO.Path.DirectorySeparatorChar.ToString() + GlobalVariable.FOLDER_BACKUP;
            if (!System.IO.Directory.Exists(tmpFolderName)) {

                System.IO.Directory.CreateDirectory(tmpFolderName);

            }

            tmpFolderName = strPathName + System.IO.Path.DirectorySeparatorChar.ToString() + GlobalVariable.FOLDER_LOG;
            if (!System.IO.Directory.Exists(tmpFolderName)) {

                System.IO.Directory.CreateDirectory(tmpFolderName);

            }

            tmpFolderName = strPathName + System.IO.Path.DirectorySeparatorChar.ToString() + GlobalVariable.FOLDER_ERROR;
            if (!System.IO.Directory.Exists(tmpFolderName)) {

                System.IO.Directory.CreateDirectory(tmpFolderName);

            }

        } //CreateManageDataFolder

    } //GlobalUtil class

} //pRoMiSe_ExportImportData_Class
