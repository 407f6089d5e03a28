/*
 * Runs the Database layer through the OleDb stub against a fresh SQLite file, which sqlite3 builds
 * from schema.sql before each test. An app config is written first so the connection string can be
 * read. The tests cover the version updates, sign-in records and finger templates. They expect SQL
 * failures to surface as OleDbException and integer columns to come back as Int32.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace SignIn.Tests
{
    /// <summary>
    /// 每个测试用 schema.sql 新建的数据库文件（与 README 的 sqlite3 命令相同）
    /// </summary>
    public class DatabaseTests
    {
        public DatabaseTests()
        {
            TestHost.WriteAppConfig();
            File.Delete(TestHost.DatabaseFile);
            // This needs sqlite3 on the PATH and schema.sql in the working directory, and a
            // non-zero exit stops the test before any database call.
            Process sqlite3 = Process.Start(new ProcessStartInfo("sqlite3", "\"" + TestHost.DatabaseFile + "\" \".read schema.sql\"") { UseShellExecute = false });
            sqlite3.WaitForExit();
            Assert.Equal(0, sqlite3.ExitCode);
        }

        private static void AssertOleDbException(Action action)
        {
            Exception ex = Record.Exception(action);
            Assert.NotNull(ex);
            // The exception is compared by its full name, so the test need not reference the
            // stub's internal exception type.
            Assert.Equal("System.Data.OleDb.OleDbException", ex.GetType().FullName);
        }

        [Fact]
        public void ConnectionStringCarriesTheProviderOfAppConfig()
        {
            // The provider stays in the string even though the stub's connection keeps only Data
            // Source.
            Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + TestHost.DatabaseFile, Database.ConnectionString);
        }

        [Fact]
        public void UpdatesBringTheVersionAndSchemaUp()
        {
            Assert.Equal(2.000m, Database.Data.GetDbVersion());
            Assert.True(Database.Data.UpdateTo2_001());
            Assert.True(Database.Data.UpdateTo2_003());
            Assert.True(Database.Data.UpdateDbVersionID("2.003"));
            Assert.Equal(2.003m, Database.Data.GetDbVersion());

            int id = Database.SignIn.InsertSignInTran("张三", 1, 0, "S001", "2020-03-05 08:00:00", 1, "", 0);
            // Running an update a second time fails with OleDbException, and the row and version
            // checked next show that nothing was lost.
            AssertOleDbException(() => Database.Data.UpdateTo2_001());
            Assert.Equal(1, Database.SignIn.GetSignIn(id).Rows.Count);
            Assert.Equal(2.003m, Database.Data.GetDbVersion());
            Assert.Equal(0, Database.Finger.GetFingerCount());
        }

        [Fact]
        public void SignInRecordsAreInsertedListedUpdatedAndDeleted()
        {
            Database.Data.UpdateTo2_001();
            int id1 = Database.SignIn.InsertSignInTran("张三", 11, 0, "S001", "2020-03-05 08:00:00", 1, "早到", 0);
            int id2 = Database.SignIn.InsertSignInTran("李四", 12, 1, "E002", "2020-03-05 07:30:00", -3, "", 5);
            int id3 = Database.SignIn.InsertSignInTran("王五", 13, 0, "S003", "2020-03-06 00:00:00", 0, "", 0);
            // IDs are expected to be consecutive, as Jet's COUNTER gives.
            Assert.Equal(id1 + 1, id2);
            Assert.Equal(id2 + 1, id3);

            // The 2020-03-06 row falls outside the day. With a first argument of 0, both remaining
            // rows come back, 07:30 (id2) before 08:00 (id1), and 1 as the last argument gives id1
            // first.
            AssertIDs(Database.SignIn.GetSignIn(0, "2020-03-05", 0), id2, id1);
            AssertIDs(Database.SignIn.GetSignIn(0, "2020-03-05", 1), id1, id2);
            AssertIDs(Database.SignIn.GetSignIn(1, "2020-03-05", 0), id1);
            AssertIDs(Database.SignIn.GetSignIn(2, "2020-03-05", 0), id2);

            DataRow row = Database.SignIn.GetSignIn(id1).Rows[0];
            Assert.Equal("张三", row["SignName"]);
            // The time is stored as text, yet it is expected back as a DateTime.
            Assert.Equal(new DateTime(2020, 3, 5, 8, 0, 0), row["DateAndTime"]);
            Assert.Equal("早到", row["Remark"]);
            Assert.Equal(0, row["MultipleState"]);

            Assert.True(Database.SignIn.UpdateSignInTran("张三丰", 21, 1, 6, "改", 9, id1));
            row = Database.SignIn.GetSignIn(id1).Rows[0];
            Assert.Equal("张三丰", row["SignName"]);
            Assert.Equal(21, row["KeyID"]);
            Assert.Equal(6, row["State"]);
            Assert.Equal(0, row["MultipleState"]);

            // This overload sets AttendID: with 6, MultipleState becomes 1, and with 2 it returns
            // to 0.
            Assert.True(Database.SignIn.UpdateSignInTran(6, 7, id1));
            row = Database.SignIn.GetSignIn(id1).Rows[0];
            Assert.Equal(7, row["AttendID"]);
            Assert.Equal(1, row["MultipleState"]);
            Database.SignIn.UpdateSignInTran(2, 7, id1);
            Assert.Equal(0, Database.SignIn.GetSignIn(id1).Rows[0]["MultipleState"]);

            Assert.True(Database.SignIn.DeleteSignInTran(id2));
            Assert.Equal(0, Database.SignIn.GetSignIn(id2).Rows.Count);
            // id1 and id3 remain after deleting id2, so two rows are cleared.
            Assert.Equal(2, Database.SignIn.ClearData());
            Assert.Equal(0, Database.SignIn.GetSignIn(id3).Rows.Count);
        }

        private static void AssertIDs(DataTable table, params int[] ids)
        {
            Assert.Equal(ids.Length, table.Rows.Count);
            for (int i = 0; i < ids.Length; i++)
                Assert.Equal(ids[i], table.Rows[i]["ID"]);
        }

        [Fact]
        public void FingerTemplatesAreAddedCountedAndCleared()
        {
            Database.Data.UpdateTo2_003();
            int id = Database.Finger.AddFinger(101, "code-a", 1);
            // The same finger ID and user type updates the existing row and returns its ID, while
            // another user type adds a new row.
            Assert.Equal(id, Database.Finger.AddFinger(101, "code-b", 1));
            int teacher = Database.Finger.AddFinger(101, "code-c", 2);
            Assert.NotEqual(id, teacher);
            Assert.True(Database.Finger.IsFinger(101));
            Assert.False(Database.Finger.IsFinger(102));

            int added = Database.Finger.AddFinger(102, "code-d", 1, 1);
            Assert.Equal(added, Database.Finger.AddFinger(102, "code-e", 2, 1));
            Assert.Equal(3, Database.Finger.GetFingerCount());
            DataTable all = Database.Finger.GetFinger();
            Assert.Equal(102, all.Rows[0]["FingerID"]);
            Assert.Equal("code-e", all.Rows[0]["FingerCode"]);
            Assert.Equal("code-b", all.Select("ID = " + id)[0]["FingerCode"]);
            // An empty code makes AddFinger return 0, and finger 102 is no longer found.
            Assert.Equal(0, Database.Finger.AddFinger(102, "", 0, 1));
            Assert.False(Database.Finger.IsFinger(102));

            DataRow row = Database.Finger.GetFinger(teacher).Rows[0];
            Assert.Equal(101, row["FingerID"]);
            Assert.Equal(2, row["UserType"]);

            // Only the two rows of finger 101 were left, since 102 was removed above.
            Assert.Equal(2, Database.Finger.ClearData());
            Assert.Equal(0, Database.Finger.GetFingerCount());

            DateTime date = new DateTime(2021, 5, 6, 7, 8, 9);
            Assert.True(Database.Finger.UpdateLastFingerDate(date));
            Assert.Equal(date, Database.Finger.GetLastFingerDate());
        }
    }
}
