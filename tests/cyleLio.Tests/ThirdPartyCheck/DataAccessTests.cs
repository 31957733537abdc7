/*
 * Tests DataAccess's calls against the process started by CompanyServerFixture, with one server
 * and data folder shared by the whole class through IClassFixture. Before each test, the
 * constructor writes an account for user 3 with token tok-3, points DataAccess.URL at the server's
 * ifaces/ address, and signs in by setting the ThirdPartyCheckViewModel singleton. Each test uses
 * its own patient id, so files left by one test do not change another's results. The approve test
 * shows that swapping the token in the view model changes how the server answers later calls.
 */
using System;
using System.IO;
using System.Linq;
using cymeTo.ThirdPartyCheck.Common;
using cymeTo.ThirdPartyCheck.ViewModel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace cyleLio.Tests.ThirdPartyCheck
{
    // cymeTo.ThirdPartyCheck's DataAccess against the company server stand-in, as the ThirdPartyCheck window sets it up.
    public class DataAccessTests : IClassFixture<CompanyServerFixture>
    {
        private readonly CompanyServerFixture server;

        public DataAccessTests(CompanyServerFixture server)
        {
            this.server = server;
            server.Write("accounts.json", "[{\"user_id\":3,\"name\":\"Dr Wu\",\"login_name\":\"wu\",\"password\":\"pw\",\"user_from\":\"1\",\"role_id\":\"2\",\"token\":\"tok-3\"}]");
            DataAccess.URL = server.Url;
            SignIn("tok-3");
        }

        private static void SignIn(string token)
        {
            var vm = ThirdPartyCheckViewModel.getInstance();
            vm.Token = token;
            vm.Login_name = "wu";
            vm.User_from = "1";
            vm.Role_id = "2";
            vm.User_id = 3;
            // Cleared after each account change so that headers stored from an earlier sign-in do
            // not carry over to the next call.
            DataAccess.header.Clear();
        }

        [Fact]
        public void Comments_AreReadAllOrByVersion_WithTheirPlanTitle()
        {
            server.Patient(21, 3);
            server.Write("patients/21/comments.json", "[" +
                "{\"patient_id\":21,\"advice_user\":1,\"ver_num\":\"3\",\"content\":\"a\",\"programme_time\":\"2026-02-03 09:30:00\"}," +
                "{\"patient_id\":21,\"advice_user\":2,\"ver_num\":\"12\",\"content\":\"b\",\"programme_time\":\"2026-03-04 08:00:00\"}," +
                "{\"patient_id\":21,\"advice_user\":1,\"ver_num\":\"3\",\"content\":\"c\",\"programme_time\":\"2026-02-03 09:30:00\"}]");

            // An empty version returns every comment in file order, and version "3" returns only a
            // and c.
            var all = DataAccess.GetCommentInfoByPatientID(21, string.Empty);
            Assert.Equal(new[] { "a", "b", "c" }, all.Select(c => c.content));
            Assert.Equal(new[] { "3", "12" }, all.Select(c => c.ver_num).Distinct());
            Assert.Equal(new[] { "a", "c" }, DataAccess.GetCommentInfoByPatientID(21, "3").Select(c => c.content));
            // The title pads the version to two digits ("3" gives "No.03 ", "12" gives "No.12 ")
            // and ends with programme_time cut to minutes.
            Assert.StartsWith("No.03 ", all[0].title);
            Assert.EndsWith("2026-02-03 09:30", all[0].title);
            Assert.StartsWith("No.12 ", all[1].title);
        }

        [Fact]
        public void SetCommentInfoBy_PostsUnderTheSignedInAccount_AndIsReadBack()
        {
            server.Patient(22, 3);
            server.Write("patients/22/steps.json", "[{\"step_id\":5,\"type\":2,\"ver_num\":4,\"sub_time\":\"2026-01-02 10:00:00\"}]");

            // The content mixes &, +, ? and a non-ASCII character to check that they survive the
            // post; the comment is then read back by version 4.
            var result = DataAccess.SetCommentInfoBy(22, 2, 3, "Move 11 & 21 + close gaps? 好", "", "2", 4);

            Assert.Equal(0, result.code);
            var saved = DataAccess.GetCommentInfoByPatientID(22, "4").Single();
            Assert.Equal("Move 11 & 21 + close gaps? 好", saved.content);
            Assert.Equal(2, saved.model_ver);
            Assert.Equal("Dr Wu", saved.name);
            // The title's time is the sub_time of the version 4 step in steps.json.
            Assert.EndsWith("2026-01-02 10:00", saved.title);
        }

        [Fact]
        public void ApprovePlan_PassAndReject_MarkTheStep_AndNeedTheAccountHeaders()
        {
            server.Patient(23, 3);
            server.Write("patients/23/steps.json", "[{\"step_id\":31,\"type\":2,\"ver_num\":1,\"confirm_flag\":0}]");
            // Reads confirm_flag of the first step straight from the server's file, not through
            // DataAccess.
            Func<int> flag = () => (int)JArray.Parse(server.Read("patients/23/steps.json"))[0]["confirm_flag"];

            // A pass sets the flag to 1 and a reject sets it to 2, and each call adds one entry to
            // approvals.json.
            Assert.Equal(0, DataAccess.ApprovePlan(31, 23, true).code);
            Assert.Equal(1, flag());
            Assert.Equal(0, DataAccess.ApprovePlan(31, 23, false).code);
            Assert.Equal(2, flag());
            Assert.Equal(2, JArray.Parse(server.Read("patients/23/approvals.json")).Count);

            // A token that is not in accounts.json gets code 401 from both calls, and the flag
            // stays at 2.
            SignIn("stolen-token");
            Assert.Equal(401, DataAccess.ApprovePlan(31, 23, true).code);
            Assert.Equal(401, DataAccess.SetCommentInfoBy(23, 2, 3, "x", "", "1", 1).code);
            Assert.Equal(2, flag());
        }

        [Fact]
        public void PatientInfo_IsRead_AndAnErrorAnswerGivesAnEmptyPatient()
        {
            server.Patient(24, 3);
            var info = DataAccess.GetPatientInfoByPatientId(24);
            Assert.Equal(24, info.id);
            Assert.Equal("Ann Lee", info.full_name);

            // An unknown patient gives an empty object (id 0, null name) and an empty comment list
            // instead of an exception.
            var missing = DataAccess.GetPatientInfoByPatientId(999);
            Assert.Equal(0, missing.id);
            Assert.Null(missing.full_name);
            Assert.Empty(DataAccess.GetCommentInfoByPatientID(999, string.Empty));
        }

        [Fact]
        public void DownloadFile_WritesTheServersFile()
        {
            // The bytes are written straight into the server's files/m folder, and the download is
            // compared with them byte for byte.
            byte[] zip = { 0x50, 0x4B, 5, 6, 0, 0, 1, 2, 3 };
            Directory.CreateDirectory(Path.Combine(server.DataDir, "files", "m"));
            File.WriteAllBytes(Path.Combine(server.DataDir, "files", "m", "plan.zip"), zip);
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string target = Path.Combine(dir, "plan.zip");
                // The file URL is built from BaseUrl, not from the ifaces/ address, and true means
                // the download succeeded.
                Assert.True(DataAccess.DownloadFile(server.BaseUrl + "files/m/plan.zip", target));
                Assert.Equal(zip, File.ReadAllBytes(target));
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
