/*
 * Tests how the library creates settings and counts and lists data files in the exchange folders.
 * Each test writes files under the test folder and calls the library with SettingPath. The
 * TestSetting base supplies SettingPath, folder, Exchange, WriteSetting and resultCode. resultCode
 * is also passed as the assertion message, so a failure shows what the library reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using pRoMiSe_ManageData_Class;
using Xunit;

namespace pRoMiSe_ExportImportData_Class.Tests {

    public class ExchangeFolderTests : TestSetting {

        [Fact]
        public void MissingSettingFileIsCreatedWithDefaultsAndFolders() {
            // With no settings file, the call must create one with default entries and the
            // exchange folders.
            File.Delete(SettingPath);
            string currentDirectory = Environment.CurrentDirectory;
            // The default exchange directory is relative here, so switching to the test folder
            // keeps the created folders inside it. The finally block restores the directory even
            // when the call throws.
            Environment.CurrentDirectory = folder;
            int noOfFile = -1;

            try {
                Assert.True(pRoMiSeExportImportData.GetNoFileInImportFolder(ref noOfFile, SettingPath, ref resultCode), resultCode);
            }
            finally {
                Environment.CurrentDirectory = currentDirectory;
            }

            XmlDocument setting = new XmlDocument();
            setting.Load(SettingPath);
            Assert.NotNull(setting.DocumentElement["FrontDataSetting"]);
            Assert.Equal("60", setting.DocumentElement["ManageDataSetting"]["MaxFileDayInBackup"].InnerText);
            // The freshly made Recv folder holds no data files.
            Assert.Equal(0, noOfFile);

            // The default ExchangeDirectory, C:\pRoMiSeData, is a relative folder name here.
            foreach (string folderName in new[] { "Send", "Recv", "Backup", "Log", "Error" }) {
                Assert.True(Directory.Exists(Path.Combine(folder, "C:\\pRoMiSeData", folderName)), folderName);
            }
        }

        [Fact]
        public void DataFilesAreCountedAndListedByRegionAndFolder() {
            Directory.CreateDirectory(Exchange("Recv"));
            Directory.CreateDirectory(Exchange("Send"));
            File.WriteAllText(Exchange("Recv/1_2_3_20261201101500.xml"), "abc");
            // Region 5 is counted but not listed: counting takes every *.xml, while listing keeps
            // only the region asked for.
            File.WriteAllText(Exchange("Recv/2_5_1_20261201101500.xml"), "abc");
            // Ends in .bak, so it is neither counted nor listed.
            File.WriteAllText(Exchange("Recv/1_2_3_20261130101500.xml.bak"), "abc");
            File.WriteAllText(Exchange("Send/2_2_3_20261202101500.xml"), "abcd");
            // Splits on '_' into two parts instead of four, so the listing skips it.
            File.WriteAllText(Exchange("Send/notes_2.xml"), "abcd");
            int noOfFile = 0;
            List<ExportImportFile_Data> fileList = null;

            Assert.True(pRoMiSeExportImportData.GetNoFileInImportFolder(ref noOfFile, SettingPath, ref resultCode), resultCode);
            // Two files are counted: the region 2 and region 5 .xml files. The .bak file is not.
            Assert.Equal(2, noOfFile);

            Assert.True(pRoMiSeExportImportData.ListFileDetailInImportFolder(ref fileList, SettingPath, ref resultCode), resultCode);
            ExportImportFile_Data file = Assert.Single(fileList);
            Assert.Equal("1_2_3_20261201101500.xml", file.FileName);
            // "abc" is three bytes. The size is written 3L because it is a long and each boxed
            // value must match in type.
            Assert.Equal(new object[] { 1, 2, 3, 3L }, new object[] { file.DataTypeID, file.RegionID, file.ComputerID, file.FileSize });
            // FileDate comes from the file's last write time, not from the time stamp in its name.
            Assert.Equal(File.GetLastWriteTime(Exchange("Recv/1_2_3_20261201101500.xml")), file.FileDate);

            Assert.True(pRoMiSeExportImportData.ListFileDetailInExportFolder(ref fileList, SettingPath, ref resultCode), resultCode);
            Assert.Equal("2_2_3_20261202101500.xml", Assert.Single(fileList).FileName);
        }

        [Fact]
        public void NonNumericRegionIDReturnsFalseWithTheException() {
            WriteSetting("x", "1");
            int noOfFile = 0;

            // A region ID that is not a number makes the call return false. The test expects the
            // exception's type name in resultCode.
            Assert.False(pRoMiSeExportImportData.GetNoFileInImportFolder(ref noOfFile, SettingPath, ref resultCode));
            Assert.Contains("InvalidCastException", resultCode);
        }

    } //ExchangeFolderTests

} //pRoMiSe_ExportImportData_Class.Tests
