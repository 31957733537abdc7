/*
 * Drives the static DAL against the fixture server. The constructor writes one account and points
 * DAL.URL at the server. Each test then writes JSON files into the server's data, calls a DAL
 * method and checks the answer or the changed file. DAL.URL and DAL.CurrentInfo are static and
 * shared, so the comment and approval tests first need SignIn to fill CurrentInfo.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using cyleLio.Common;
using cyleLio.Core.Model;
using cyleLio.Tests.CyleLioCore;
using cyleLio.ViewModel;
using cymeTo.Core.Model;
using cymeTo.Core.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace cyleLio.Tests.CyleLio
{
    // cyleLio's DAL against the company server stand-in, as the login window, patient list and plan loading call it.
    public class DALTests : IClassFixture<CompanyServerFixture>
    {
        /// <summary>
        /// The fixture is shared by the whole class and its files stay between tests, so each test
        /// uses its own patient ids.
        /// </summary>
        private readonly CompanyServerFixture server;

        public DALTests(CompanyServerFixture server)
        {
            this.server = server;
            // This is the only account, matched by SignIn's login name and password.
            server.Write("accounts.json", "[{\"user_id\":7,\"name\":\"Dr Ma\",\"login_name\":\"ma\",\"password\":\"pw\",\"user_from\":\"1\",\"role_id\":\"2\",\"token\":\"\"}]");
            DAL.URL = server.Url;
        }

        private void SignIn()
        {
            Result result = DAL.Login("ma", "pw");
            // The login answer's data is read as CurrentLoginInfo and stored statically, and later
            // calls use it.
            DAL.CurrentInfo = JsonConvert.DeserializeObject<CurrentLoginInfo>(result.data.ToString());
        }

        [Fact]
        public void PatientList_IsPagedAndSearched()
        {
            // Doctor 8 has four patients; the fourth carries an extra 2 that sets it apart from
            // the 1 asked below. That leaves two "lee" matches, and ByDoctorID(8, 1) finds three.
            server.Patient(101, 8, "Ann Lee");
            server.Patient(102, 8, "Bo Lee");
            server.Patient(103, 8, "Cy Tan");
            server.Patient(104, 8, "Di Lee", 2);

            var page = DAL.GetPatientListInfoByPageIndex(8, 1, 2, 1, "lee");
            var list = JsonConvert.DeserializeObject<List<PatientListInfo>>(page.data.ToString());

            // count is the number of matches, 2, while data holds only the page asked for: one
            // record, the second match.
            Assert.Equal(2, page.count);
            Assert.Equal("Bo Lee", list.Single().full_name);
            Assert.Equal(3, DAL.GetPatientListInfoByDoctorID(8, 1).Count);
        }

        [Fact]
        public void StepsAndModelPaths_AreThePatientsOfTheAskedType()
        {
            server.Patient(111, 7);
            // The steps have types 2 and 3, so asking for type 2 returns step 1 alone.
            server.Write("patients/111/steps.json", "[{\"step_id\":1,\"type\":2,\"ver_num\":1,\"model_ver\":\"3\",\"programs_num\":2},{\"step_id\":2,\"type\":3,\"ver_num\":2}]");
            server.Write("patients/111/models.json", "[{\"Id\":5,\"type\":1,\"ver_num\":\"3\",\"model_path\":\"files/m/model.zip\"}]");

            var steps = DAL.GetStepByPaientID(2, 111);
            var models = DAL.GetPrepareModelPathByPaientID(1, 111);

            Assert.Equal(1, steps.Single().step_id);
            Assert.Equal("3", steps.Single().model_ver);
            // The stored relative path comes back joined to the server's BaseUrl.
            Assert.Equal(server.BaseUrl + "files/m/model.zip", models.Single().model_path);
            // An unknown patient gives an empty list, not null.
            Assert.Empty(DAL.GetStepByPaientID(2, 999));
        }

        [Fact]
        public void ModelZip_IsDownloadedUnzippedAndReadAsThePlanLoaderDoes()
        {
            // The plan is zipped under the entry name that GetDentalPlan is later given.
            var plan = new DentalPlan { Denture = CoreTestBase.SmallDenture() };
            string zipFile = Path.Combine(server.DataDir, "files", "m", "model.zip");
            Directory.CreateDirectory(Path.GetDirectoryName(zipFile));
            using (var zip = ZipFile.Open(zipFile, ZipArchiveMode.Create))
            using (var w = new StreamWriter(zip.CreateEntry("InsetrTeeth.ifeb").Open(), new UTF8Encoding(false)))
                w.Write(CoreTestBase.Xml(plan).Replace("utf-16", "utf-8"));
            // A unique temporary folder is used and deleted in finally, even when an assert fails.
            string local = Path.Combine(Path.GetTempPath(), "dal_" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(local);
            try
            {
                Assert.True(DAL.DownloadFile(server.BaseUrl + "files/m/model.zip", Path.Combine(local, "model.zip")));
                UnZipFloClass.unZipFile(Path.Combine(local, "model.zip"), Path.Combine(local, "model"));

                var read = XmlRead.GetDentalPlan(Path.Combine(local, "model", "InsetrTeeth.ifeb"), false);

                Assert.Equal(new[] { "01", "02" }, read.Denture.UpperMandible.Teeth.Select(t => t.Num));
            }
            finally
            {
                Directory.Delete(local, true);
            }
        }

        [Fact]
        public void Comments_ArePostedUnderTheSignedInAccount_AndReadBackByVersion()
        {
            server.Patient(131, 7);
            server.Write("patients/131/steps.json", "[{\"step_id\":9,\"type\":2,\"ver_num\":4}]");
            SignIn();

            // The last argument, 4, matches the step's ver_num. Reading by "4" finds the comment
            // and "5" finds none. The author name comes from the signed-in account, not from this
            // call.
            Result posted = DAL.SetCommentInfoBy(131, 1, 7, "close 11-21 gap & more", "", "2", 4);

            Assert.Equal(0, posted.code);
            var read = DAL.GetCommentInfoByPatientID(131, "4").Single();
            Assert.Equal("close 11-21 gap & more", read.content);
            Assert.Equal("Dr Ma", read.name);
            Assert.Empty(DAL.GetCommentInfoByPatientID(131, "5"));
        }

        [Fact]
        public void Approval_NeedsTheSignedInAccount_AndMarksTheStep()
        {
            server.Patient(141, 7);
            server.Write("patients/141/steps.json", "[{\"step_id\":31,\"type\":2,\"ver_num\":1,\"confirm_flag\":0}]");
            // A CurrentInfo with an unknown token is refused with 401.
            DAL.CurrentInfo = new CurrentLoginInfo { login_name = "ma", user_from = "1", role_id = "2", token = "not-a-token" };

            Assert.Equal(401, DAL.ApprovePlan(31, 141, true).code);

            SignIn();
            // After a real sign-in the approval passes (code 0), and passing false writes
            // confirm_flag 2 into the step file.
            Assert.Equal(0, DAL.ApprovePlan(31, 141, false).code);
            Assert.Equal(2, (int)JArray.Parse(server.Read("patients/141/steps.json"))[0]["confirm_flag"]);
            int status;
            // The out overload, asked about step id 1, which the file lacks, reports status 0.
            DAL.ApprovePlan(1, 141, out status);
            Assert.Equal(0, status);
        }

        [Fact]
        public void UpdateCheck_GivesTheNewestVersionOfTheProgramsType_OrNone()
        {
            // With no versions file yet, the answer is an object with id 0, not null.
            Assert.Equal(0, DAL.GetNewVersion(5).id);

            server.Write("versions.json", "[{\"id\":1,\"version_num\":\"1.2.0\",\"soft_type\":5},{\"id\":4,\"version_num\":\"1.3.0\",\"soft_type\":5},{\"id\":6,\"version_num\":\"9.0.0\",\"soft_type\":1}]");

            // Among soft_type 5, 1.3.0 beats 1.2.0; the 9.0.0 entry belongs to type 1 and is
            // ignored.
            Assert.Equal("1.3.0", DAL.GetNewVersion(5).version_num);
        }
    }
}
