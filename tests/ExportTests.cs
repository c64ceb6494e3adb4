/*
 * Tests export and data type listing against a database reset before each test. They check the
 * data files written to Send, the log line, how unknown or malformed type IDs are handled, and how
 * the Backup folder is cleaned. The types and tables come from the TransferDataType rows that
 * ResetDatabase leaves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using pRoMiSe_ManageData_Class;
using Xunit;

namespace pRoMiSe_ExportImportData_Class.Tests {

    public class ExportTests : TestSetting {

        public ExportTests() {
            // xUnit creates a new instance for each test, so every test starts from a freshly
            // reset database.
            ResetDatabase();
        }

        [Fact]
        public void ExportDataFromHQWritesTheMembersOfTheDatabase() {
            Assert.True(pRoMiSeExportImportData.ExportDataFromHQ(ref resultCode, "1", SettingPath), resultCode);

            string fileName = Assert.Single(FileNames("Send"));
            // The name is DataTypeID, region, computer and a 14-digit yyyyMMddHHmmss stamp. Type 1
            // appears with the test setting's region 2 and computer 3.
            Assert.Matches(@"^1_2_3_\d{14}\.xml$", fileName);
            DataSet dsExport = new DataSet();
            dsExport.ReadXml(Exchange("Send/" + fileName));
            Assert.Equal(new object[] { "Ann", "Bob" }, new object[] { dsExport.Tables["Members"].Rows[0]["MemberName"], dsExport.Tables["Members"].Rows[1]["MemberName"] });
            // The file is written with its schema, so the table exists in the read DataSet even if
            // it has no rows.
            Assert.NotNull(dsExport.Tables["HistoryOfChangeMemberCode"]);

            // The log file is named by today's date, and each line carries the side, here HQ.
            string log = File.ReadAllText(Exchange("Log/" + DateTime.Now.ToString("yyyyMMdd") + ".log"));
            Assert.Contains("HQ", log);
            Assert.Contains(fileName, log);
        }

        [Fact]
        public void ExportDataFromBranchWithoutTypeExportsTheSettingTypes() {
            // With no type list passed, the types in the settings file are exported: one file each
            // for types 1 and 2.
            Assert.True(pRoMiSeExportImportData.ExportDataFromBranch(ref resultCode, SettingPath), resultCode);

            string[] fileNames = FileNames("Send");
            Assert.Equal(2, fileNames.Length);
            Assert.StartsWith("1_2_3_", fileNames[0]);
            Assert.StartsWith("2_2_3_", fileNames[1]);
        }

        [Fact]
        public void UnknownOrNonNumericTypeReturnsFalseAndExportsNothing() {
            // Type 9 is not in TransferDataType, so reading the type details throws and the call
            // returns false.
            Assert.False(pRoMiSeExportImportData.ExportDataFromHQ(ref resultCode, "9", SettingPath));
            Assert.Contains("9", resultCode);
            // Every ID is read before any table is exported, so the bad 'x' stops type 1 as well
            // and Send stays empty.
            Assert.False(pRoMiSeExportImportData.ExportDataFromHQ(ref resultCode, "1,x", SettingPath));
            Assert.Contains("'x'", resultCode);
            Assert.Empty(FileNames("Send"));
        }

        [Fact]
        public void ListExportDataTypeFromXMLListsTheSettingTypes() {
            List<TransferDataType_Data> dataTypeList = null;

            Assert.True(pRoMiSeExportImportData.ListExportDataTypeFromXML(ref dataTypeList, ref resultCode, SettingPath), resultCode);
            Assert.Equal("", resultCode);
            Assert.Equal(new object[] { 1, "Member", "Members,MemberUserDefineValue,HistoryOfChangeMemberCode", 2, "Prepaid card", "PrepaidCardInfo" },
                new object[] { dataTypeList[0].DataTypeID, dataTypeList[0].DataTypeName, dataTypeList[0].TableNames, dataTypeList[1].DataTypeID, dataTypeList[1].DataTypeName, dataTypeList[1].TableNames });

            // An empty type list yields an empty result without any error.
            WriteSetting("2", "");
            Assert.True(pRoMiSeExportImportData.ListExportDataTypeFromXML(ref dataTypeList, ref resultCode, SettingPath), resultCode);
            Assert.Empty(dataTypeList);

            WriteSetting("2", "1,9");
            // One unknown ID fails the whole listing.
            Assert.False(pRoMiSeExportImportData.ListExportDataTypeFromXML(ref dataTypeList, ref resultCode, SettingPath));
            Assert.Contains("9", resultCode);
        }

        [Fact]
        public void ExportMovesBakFilesToBackupAndDeletesOldBackups() {
            foreach (string folderName in new[] { "Send", "Recv", "Backup" }) {
                Directory.CreateDirectory(Exchange(folderName));
            }
            File.WriteAllText(Exchange("Send/a.xml.bak"), "a");
            File.WriteAllText(Exchange("Recv/b.xml.bak"), "b");
            File.WriteAllText(Exchange("Backup/old.xml.bak"), "old");
            // 61 days is past the 60-day default, so this file is deleted. The file at 59 days
            // stays.
            File.SetLastWriteTime(Exchange("Backup/old.xml.bak"), DateTime.Now.AddDays(-61));
            File.WriteAllText(Exchange("Backup/new.xml.bak"), "new");
            File.SetLastWriteTime(Exchange("Backup/new.xml.bak"), DateTime.Now.AddDays(-59));

            // Exporting moves the .bak files of Send and Recv into Backup. Moved files keep a
            // recent write time and survive the age check.
            Assert.True(pRoMiSeExportImportData.ExportDataFromHQ(ref resultCode, "2", SettingPath), resultCode);

            Assert.Equal(new[] { "a.xml.bak", "b.xml.bak", "new.xml.bak" }, FileNames("Backup"));
            Assert.Empty(FileNames("Recv"));
            // Only the new export remains in Send once a.xml.bak has been moved out.
            Assert.Single(FileNames("Send"));
        }

    } //ExportTests

} //pRoMiSe_ExportImportData_Class.Tests
