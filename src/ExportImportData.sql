-- Schema of the exchange database; loading it again keeps the existing rows.
CREATE TABLE IF NOT EXISTS TransferDataType (DataTypeID INT PRIMARY KEY, DataTypeName VARCHAR(100) NOT NULL, TableNames VARCHAR(255) NOT NULL);
CREATE TABLE IF NOT EXISTS Members (MemberID INT PRIMARY KEY, MemberCode VARCHAR(50), MemberName VARCHAR(100), ShopID INT);
CREATE TABLE IF NOT EXISTS MemberUserDefineValue (MemberID INT, DefineID INT, DefineValue VARCHAR(255), PRIMARY KEY (MemberID, DefineID));
CREATE TABLE IF NOT EXISTS HistoryOfChangeMemberCode (HistoryID INT PRIMARY KEY, MemberID INT, OldMemberCode VARCHAR(50), NewMemberCode VARCHAR(50));
CREATE TABLE IF NOT EXISTS PrepaidCardInfo (CardID INT PRIMARY KEY, CardNo VARCHAR(50), Balance DECIMAL(18,2), ShopID INT);
REPLACE INTO TransferDataType VALUES (1, 'Member', 'Members,MemberUserDefineValue,HistoryOfChangeMemberCode'), (2, 'Prepaid card', 'PrepaidCardInfo');
