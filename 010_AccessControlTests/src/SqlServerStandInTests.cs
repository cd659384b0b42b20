using System;
using System.Data;
using System.Data.SqlClient;
using DatabaseManager;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessControl.Tests
{
    /// <summary>
    /// 004's DataManager over the SQL Server stand-in (stubs/SqlServer, over MariaDB), which must be running:
    /// stubs/SqlServer/start.sh, port SQLSERVER_STANDIN_PORT (14330).
    /// </summary>
    [TestClass]
    public class SqlServerStandInTests
    {
        static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_" + name) ?? fallback;

        [ClassInitialize]
        public static void CreateTryDatabase(TestContext context)
        {
            string server = "127.0.0.1," + Setting("PORT", "14330"), login = Setting("LOGIN", "leisure"), password = Setting("LOGIN_PASSWORD", "leisure");
            using (var connection = new SqlConnection($"Data Source={server};User ID={login};Password={password}"))
            {
                connection.Open();
                new SqlCommand(@"CREATE DATABASE IF NOT EXISTS StandInTry_Members; USE StandInTry_Members;
                    CREATE OR REPLACE TABLE Visits (Id INT PRIMARY KEY, Member VARCHAR(40), Paid DECIMAL(9,2), VisitedAt DATETIME, Guest BOOL);
                    INSERT INTO Visits VALUES (1, 'Ann', 4.50, '2024-05-01 09:30:00', 0), (2, 'Bob', NULL, '2024-05-02 18:00:00', 1), (3, 'Ann', 6.00, '2024-05-03 07:15:00', 0);
                    CREATE OR REPLACE PROCEDURE GetVisits(IN p_Member VARCHAR(40), OUT p_Total DECIMAL(9,2), OUT ReturnValue INT)
                    BEGIN
                        SELECT Id, Paid, VisitedAt, Guest FROM Visits WHERE Member = p_Member ORDER BY Id;
                        SELECT SUM(Paid) INTO p_Total FROM Visits WHERE Member = p_Member;
                        SET ReturnValue = 7;
                    END;
                    CREATE OR REPLACE PROCEDURE FailVisit() SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No such visit';", connection).ExecuteNonQuery();
            }
            DataManager.InitConnection(server, "StandInTry", login, password, 5);
            DataManager.Disconnect();
        }

        [TestMethod]
        public void StoredProcedure_GivesRowsOutputParameterAndReturnValue()
        {
            var total = new SqlParameter("@Total", SqlDbType.Decimal) { Direction = ParameterDirection.Output, Precision = 9, Scale = 2 };
            var status = new SqlParameter("ReturnValue", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue };

            DataTable visits = DataManager.MemberHelper.ExecuteDataTable(CommandType.StoredProcedure, "[dbo].[GetVisits]",
                new[] { new SqlParameter("@Member", SqlDbType.NVarChar, 40) { Value = "Ann" }, total, status });

            Assert.IsNull(DataManager.MemberHelper.DBErrorMessage);
            Assert.AreEqual(2, visits.Rows.Count);
            Assert.AreEqual(6.00m, visits.Rows[1]["Paid"]);
            Assert.AreEqual(new DateTime(2024, 5, 3, 7, 15, 0), visits.Rows[1]["VisitedAt"]);
            Assert.AreEqual(false, visits.Rows[1]["Guest"]);
            Assert.AreEqual(10.50m, total.Value);
            Assert.AreEqual(7, DataManager.MemberHelper.GetReturnValue());
        }

        [TestMethod]
        public void TextCommand_TakesItsParameters()
        {
            DataTable visits = DataManager.MemberHelper.ExecuteDataTable(CommandType.Text,
                "SELECT TOP 1 Id, Paid FROM [dbo].Visits WHERE Guest = @guest OR Paid > @min ORDER BY Id",
                new[] { new SqlParameter("@guest", true), new SqlParameter("@min", 5m) });

            Assert.IsNull(DataManager.MemberHelper.DBErrorMessage);
            Assert.AreEqual(1, visits.Rows.Count);
            Assert.AreEqual(2, visits.Rows[0]["Id"]);
            Assert.AreEqual(DBNull.Value, visits.Rows[0]["Paid"]);
        }

        [TestMethod]
        public void FailingProcedure_LeavesSqlExceptionWithItsMessage()
        {
            int rows = DataManager.MemberHelper.ExecuteNonQuery(CommandType.StoredProcedure, "FailVisit", new SqlParameter[0]);

            Assert.AreEqual(0, rows);
            var error = DataManager.MemberHelper.DBErrorMessage.ExceptionRaised as SqlException;
            Assert.IsNotNull(error);
            Assert.AreEqual("No such visit", error.Errors[0].Message);
        }
    }
}
