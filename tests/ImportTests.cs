/*
 * Tests the import side of the export/import facade against the shared MySQL database, which
 * starts each test with two members and one prepaid card. File tests export through
 * ExportDataFromHQ, copy the result from Send into Recv, empty the target tables and import. They
 * then check the rows, the files left in Recv or Error, the restart flag and resultCode.
 * Direct-import tests hand DataTables or DataSets straight to the facade with a connection and
 * check the rows and the connection's state afterwards.
 */
using System.Data;
using System.IO;
using MySql.Data.MySqlClient;
using Xunit;

namespace pRoMiSe_ExportImportData_Class.Tests {

    public class ImportTests : TestSetting {

        /// <summary>
        /// Passed by ref to the import overloads that report whether a restart is wanted; xUnit
        /// builds a new instance for each test, so it starts false every time.
        /// </summary>
        bool isRestartProgram = false;

        public ImportTests() {
            // Runs after the base constructor has written the settings file, so every test starts
            // from the seeded rows.
            ResetDatabase();
        }

        /// <summary>
        /// Exports the data type and copies its file into Recv, as the transfer between HQ and a
        /// branch does; returns the file's name.
        /// </summary>
        string ExportToReceiveFolder(string dataTypeID) {
            Assert.True(pRoMiSeExportImportData.ExportDataFromHQ(ref resultCode, dataTypeID, SettingPath), resultCode);
            // Assert.Single fails if the export wrote no file or more than one for this type; the
            // pattern matches names that begin with the type ID and an underscore.
            string fileName = Assert.Single(FileNames("Send", dataTypeID + "_*.xml"));
            File.Copy(Exchange("Send/" + fileName), Exchange("Recv/" + fileName));
            return fileName;
        }

        [Fact]
        public void ImportDataToBranchBringsTheExportedRowsBack() {
            string fileName = ExportToReceiveFolder("1");
            // With Members emptied, the name read back can only have come from the imported file.
            Sql("DELETE FROM Members");

            Assert.True(pRoMiSeExportImportData.ImportDataToBranch(ref resultCode, ref isRestartProgram, "", SettingPath), resultCode);

            Assert.Equal("Bob", Sql("SELECT MemberName FROM Members WHERE MemberID = @0", 2).ToString());
            // The imported file stays in Recv with .bak appended, and nothing else is left there.
            Assert.Equal(new[] { fileName + ".bak" }, FileNames("Recv"));
            Assert.True(isRestartProgram);
        }

        [Fact]
        public void ImportWithAFileNameImportsOnlyThatFile() {
            string memberFileName = ExportToReceiveFolder("1");
            // The counts below show that type 1 carries the members and type 2 the prepaid card.
            string prepaidFileName = ExportToReceiveFolder("2");
            Sql("DELETE FROM Members");
            Sql("DELETE FROM PrepaidCardInfo");

            // Naming the member file imports only that file: both members come back while the card
            // table stays empty.
            Assert.True(pRoMiSeExportImportData.ImportDataToHQ(ref resultCode, ref isRestartProgram, memberFileName, SettingPath), resultCode);
            Assert.Equal(2L, Sql("SELECT COUNT(*) FROM Members"));
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM PrepaidCardInfo"));

            // Naming the same file a second time fails, and the message names that file.
            Assert.False(pRoMiSeExportImportData.ImportDataToHQ(ref resultCode, ref isRestartProgram, memberFileName, SettingPath));
            Assert.Contains(memberFileName, resultCode);

            // The overload without a file name imports what is left, here the prepaid file.
            Assert.True(pRoMiSeExportImportData.ImportDataToHQ(ref resultCode, SettingPath), resultCode);
            Assert.Equal(1L, Sql("SELECT COUNT(*) FROM PrepaidCardInfo"));
            Assert.Equal(new[] { prepaidFileName + ".bak" }, FileNames("Recv"));
        }

        [Fact]
        public void AFileThatCannotBeImportedEndsInErrorAndLeavesNothingBehind() {
            Assert.True(pRoMiSeExportImportData.ExportDataFromHQ(ref resultCode, "1", SettingPath), resultCode);
            DataSet dsBroken = new DataSet();
            dsBroken.Tables.Add(Table("Members", "MemberID,MemberName", 5, "Eve"));
            dsBroken.Tables.Add(Table("NoSuchTable", "ID", 1));
            // The first file parses but holds a table the database lacks; the second is not valid
            // XML.
            dsBroken.WriteXml(Exchange("Recv/1_2_3_20261201101500.xml"));
            File.WriteAllText(Exchange("Recv/1_2_3_20261201101600.xml"), "<broken");

            // Each call fails on one file and reports the earlier name first; Eve's row is not
            // written even though her Members table is valid.
            Assert.False(pRoMiSeExportImportData.ImportDataToBranch(ref resultCode, SettingPath));
            Assert.Contains("1_2_3_20261201101500.xml", resultCode);
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM Members WHERE MemberID = @0", 5));

            Assert.False(pRoMiSeExportImportData.ImportDataToBranch(ref resultCode, SettingPath));
            Assert.Contains("1_2_3_20261201101600.xml", resultCode);
            // Both failed files end up in Error under their own names.
            Assert.Equal(new[] { "1_2_3_20261201101500.xml", "1_2_3_20261201101600.xml" }, FileNames("Error"));
        }

        [Fact]
        public void DirectImportsWriteMembersAndPrepaidCards() {
            MySqlConnection conn = Connection();

            // The connection is passed closed and is closed again afterwards.
            Assert.True(pRoMiSeExportImportData.DirectImportMemberDataTableToDatabaseAtBranch(conn, 2, Table("Member", "MemberID,MemberCode,MemberName,ShopID", 3, "M003", "Cid", 1), ref resultCode, SettingPath), resultCode);
            Assert.Equal("Cid", Sql("SELECT MemberName FROM Members WHERE MemberID = @0", 3).ToString());
            Assert.Equal(ConnectionState.Closed, conn.State);

            DataSet dsMember = new DataSet();
            dsMember.Tables.Add(Table("Members", "MemberID,MemberName", 4, "Dan"));
            dsMember.Tables.Add(Table("MemberUserDefineValue", "MemberID,DefineID,DefineValue", 4, 1, "Gold"));
            dsMember.Tables.Add(Table("HistoryOfChangeMemberCode", "HistoryID,MemberID,NewMemberCode", 1, 4, "M004"));
            conn.Open();
            Assert.True(pRoMiSeExportImportData.DirectImportMemberDataTableToDatabaseAtHQ(conn, 2, dsMember, ref resultCode, SettingPath), resultCode);
            // An open connection is left open, so its state stays with the caller.
            Assert.Equal(ConnectionState.Open, conn.State);
            conn.Close();
            // Adds one row from each of the three tables: 1 + 1 + 1 = 3.
            Assert.Equal(3L, Sql("SELECT (SELECT COUNT(*) FROM Members WHERE MemberID = @0) + (SELECT COUNT(*) FROM MemberUserDefineValue) + (SELECT COUNT(*) FROM HistoryOfChangeMemberCode)", 4));

            DataSet dsPrepaid = new DataSet();
            dsPrepaid.Tables.Add(Table("Cards", "CardID,CardNo", 8, "C008"));
            Assert.True(pRoMiSeExportImportData.DirectImportPrepaidInfoDataTableToDatabaseAtBranch(conn, 2, dsPrepaid, ref resultCode, SettingPath), resultCode);
            // With CardID changed to 9, the HQ import adds a second row with the same CardNo, so
            // the count is 2.
            dsPrepaid.Tables[0].Rows[0]["CardID"] = 9;
            Assert.True(pRoMiSeExportImportData.DirectImportPrepaidInfoDataTableToDatabaseAtHQ(conn, 2, dsPrepaid, ref resultCode, SettingPath), resultCode);
            Assert.Equal(2L, Sql("SELECT COUNT(*) FROM PrepaidCardInfo WHERE CardNo = @0", "C008"));
        }

        [Fact]
        public void DirectImportOfATableThatDoesNotFitReturnsFalseAndEmptyReturnsTrue() {
            DataSet dsMember = new DataSet();
            dsMember.Tables.Add(Table("Members", "MemberID,MemberName", 5, "Eve"));
            dsMember.Tables.Add(Table("MemberUserDefineValue", "MemberID,NoSuchColumn", 5, "x"));

            Assert.False(pRoMiSeExportImportData.DirectImportMemberDataTableToDatabaseAtHQ(Connection(), 2, dsMember, ref resultCode, SettingPath));
            // The message names the unknown column, and Eve's row from the valid Members table is
            // not kept.
            Assert.Contains("NoSuchColumn", resultCode);
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM Members WHERE MemberID = @0", 5));

            // An empty DataSet counts as success and leaves the two seeded members untouched.
            Assert.True(pRoMiSeExportImportData.DirectImportMemberDataTableToDatabaseAtBranch(Connection(), 2, new DataSet(), ref resultCode, SettingPath), resultCode);
            Assert.Equal(2L, Sql("SELECT COUNT(*) FROM Members"));
        }

    } //ImportTests

} //pRoMiSe_ExportImportData_Class.Tests
