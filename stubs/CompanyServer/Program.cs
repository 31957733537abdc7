// STAND-IN for the company web server, which can't be had. A small HttpListener program that answers, from a folder of
// local files, the calls the program makes (cyleLio: cyleLio.Common.DAL and InfomationSummary; cymeTo.ThirdPartyCheck: Common/DataAccess;
// cymeTo.ClinicalDiagnosis: ClinicalDiagnosisViewModel)
// and keeps what is posted (comments, approvals, uploads, steps, clinical data) in that folder. Its licence and activation
// answers always refuse.
//
// Start:  CompanyServer.exe <port> <data folder>      (on Linux: mono CompanyServer.exe <port> <data folder>)
// It binds http://127.0.0.1:<port>/ and prints "listening on http://127.0.0.1:<port>/" once ready. Point the program's
// ServerUrl at http://127.0.0.1:<port>/ifaces/.
//
// Protocol (the vendor's): GET/POST {base}ifaces/ctrl/action&k=v&k=v ('&', not '?', after the action); the answer is
// always HTTP 200 with JSON {code, msg, data}, code 0 = success. Calls under ifacesrole/ need the headers
// "Authorization: Bearer <token>" and "Auth: md5(login_name_user_from_role_id)" of one account, else code 401.
// The information summary posts to {base}ifaces//action with the header "model: LoadPatientData" and the body
// {"data":"{\"data\":\"id,<patient id>$language,<n>\"}"}; the language is not used (texts are kept as written).
//
// Data folder:
//   accounts.json               [{user_id, name, login_name, password, user_from, role_id, token}]  (token made at login if empty)
//   versions.json               [{id, version_num, address, content, soft_type}]
//   patients/<id>/patient.json  {id, user_id (doctor), state (1 pending, 2 completed), ... patient and list fields}
//   patients/<id>/steps.json    [{step_id, type, ver_num, model_ver, confirm_flag, path, gum_path, space_json21, attachment_url, ...}]
//   patients/<id>/models.json   [{Id, type, ver_num, model_path, ...}]
//   patients/<id>/photos.json   {tooth_photo0 ... x_photo3}
//   patients/<id>/comments.json, approvals.json, insert_steps.json, insert_clinical.json, clinical.json
//   patients/<id>/summary.json  the case's summary form, answered by LoadPatientData as 19 lists in the reader's order:
//       texts: billing_address, delivery_address, treatment_options, complaint_setting, complaint_input, treatment_objective;
//       an object of texts or a list of them: treatment_arch, move_restrictions, attachments, overjet, overbite, midline,
//       dental_lock, tooth_space, extraction, remarks ("checker" holds checked items joined by ',');
//       sagittal {right, left, select, type, gap, gapNumber, occlusal, routineNumber};
//       crowding {upper_ExpandArch, upper_BuccalSide, upper_IPRFront, upper_RightBack, upper_LeftBack, lower_... the same}
//   files/...                   served at {base}files/...; uploads go to files/uploads/<patient id>/
// A text value starting with "files/" in an answer is given the server's base address.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace CompanyServer
{
    public static class Program
    {
        static string dataDir;
        static string baseUrl;

        public static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: CompanyServer <port> <data folder>");
                return 2;
            }
            dataDir = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(dataDir);
            baseUrl = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            Console.WriteLine("listening on " + baseUrl);
            Console.Out.Flush();
            while (listener.IsListening)
            {
                HttpListenerContext ctx = listener.GetContext();
                try { Handle(ctx); }
                catch (Exception ex) { Console.Error.WriteLine(ex); }
                finally { try { ctx.Response.Close(); } catch (Exception) { } }
            }
            return 0;
        }

        static void Handle(HttpListenerContext ctx)
        {
            string raw = ctx.Request.RawUrl.TrimStart('/');
            if (raw.StartsWith("files/", StringComparison.OrdinalIgnoreCase))
            {
                string file = SafePath(Path.Combine(dataDir, "files"), Unescape(raw.Substring(6).Split('?')[0]));
                if (file == null || !File.Exists(file)) { ctx.Response.StatusCode = 404; return; }
                byte[] bytes = File.ReadAllBytes(file);
                ctx.Response.ContentType = "application/octet-stream";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                return;
            }
            byte[] body;
            using (var ms = new MemoryStream()) { ctx.Request.InputStream.CopyTo(ms); body = ms.ToArray(); }
            JObject answer;
            try { answer = Answer(ctx.Request, raw, body); }
            catch (Exception ex) { answer = Reply(500, "server error: " + ex.Message, null); }
            byte[] text = Encoding.UTF8.GetBytes(Expand(answer).ToString(Formatting.None));
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = text.Length;
            ctx.Response.OutputStream.Write(text, 0, text.Length);
        }

        // "ifaces/ctrl/action&k=v" (or "...?k=v"): the route is the last two path parts, "" for the bare base.
        static JObject Answer(HttpListenerRequest req, string raw, byte[] body)
        {
            int cut = raw.IndexOfAny(new[] { '&', '?' });
            string path = cut < 0 ? raw : raw.Substring(0, cut);
            var p = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (cut >= 0) ParseForm(raw.Substring(cut + 1), p);
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            bool role = parts.Length > 0 && parts[0].Equals("ifacesrole", StringComparison.OrdinalIgnoreCase);
            var rest = parts.Skip(role || (parts.Length > 0 && parts[0].Equals("ifaces", StringComparison.OrdinalIgnoreCase)) ? 1 : 0).ToList();
            string route = string.Join("/", rest.Skip(Math.Max(0, rest.Count - 2))).ToLowerInvariant();
            if (body.Length > 0 && route == "")
            {
                ParseForm(Encoding.UTF8.GetString(body), p);
            }

            JObject account = null;
            if (role)
            {
                account = Authorize(req.Headers["Authorization"], req.Headers["Auth"]);
                if (account == null) return Reply(401, "unauthorized", null);
            }
            int pid = Int(p, "patient_id");
            switch (route)
            {
                // licence and activation: always refused
                case "auth/getauth":
                    return Reply(-1, "no licence for this account", null);
                case "auth/directactivation":
                    return Reply(-1, "activation refused", null);

                case "user/login":
                    {
                        var accounts = ReadArray("accounts.json");
                        var a = accounts.OfType<JObject>().FirstOrDefault(x =>
                            (string)x["login_name"] == Get(p, "login_name") && (string)x["password"] == Get(p, "password"));
                        if (a == null) return Reply(-1, "wrong user name or password", null);
                        if (string.IsNullOrEmpty((string)a["token"]))
                        {
                            a["token"] = Guid.NewGuid().ToString("N");
                            Write("accounts.json", accounts);
                        }
                        var info = new JObject();
                        foreach (string k in new[] { "user_id", "name", "token", "user_from", "role_id", "login_name" }) info[k] = a[k];
                        return Reply(0, "ok", info);
                    }
                case "version/getnewversion":
                    {
                        var v = ReadArray("versions.json").OfType<JObject>().Where(x => (int?)x["soft_type"] == Int(p, "soft_type"))
                            .OrderByDescending(x => (int)x["id"]).FirstOrDefault();
                        return Reply(0, "ok", v ?? new JObject { ["id"] = 0 });
                    }
                case "patient/getpatientlist":
                    {
                        var list = Patients().Where(x => (int?)x["user_id"] == Int(p, "user_id") && (int?)x["state"] == Int(p, "state"));
                        string search = Get(p, "search");
                        if (!string.IsNullOrEmpty(search))
                            list = list.Where(x => ((string)x["full_name"] ?? "").IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0
                                                || ((string)x["case_number"] ?? "").IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0);
                        var all = list.ToList();
                        int size = Math.Max(1, Int(p, "page_size")), page = Math.Max(1, Int(p, "page_index"));
                        return Reply(0, "ok", new JObject { ["data"] = new JArray(all.Skip((page - 1) * size).Take(size)), ["count"] = all.Count });
                    }
                case "patient/getpatientlistbydoctor":
                    return Reply(0, "ok", new JArray(Patients().Where(x => (int?)x["user_id"] == Int(p, "user_id") && (int?)x["state"] == Int(p, "state"))));
                case "patient/getpatientinfo":
                    {
                        var patient = ReadObject(PatientFile(pid, "patient.json"));
                        return patient == null ? Reply(1, "no such patient", null) : Reply(0, "ok", patient);
                    }
                case "patient/gettoothphoto":
                    {
                        var photos = ReadObject(PatientFile(pid, "photos.json"));
                        return photos == null ? Reply(1, "no photos", false) : Reply(0, "ok", photos);
                    }
                case "step/getstep":
                    return Reply(0, "ok", new JArray(ReadArray(PatientFile(pid, "steps.json")).Where(x => (int?)x["type"] == Int(p, "type"))));
                case "model/getpreparemodel":
                    return Reply(0, "ok", new JArray(ReadArray(PatientFile(pid, "models.json")).Where(x => x["type"] == null || (int)x["type"] == Int(p, "type"))));
                case "step/gethalflist":
                    return Reply(0, "ok", ReadArray(PatientFile(pid, "insert_steps.json")));
                case "clinical/getallinsertclinical":
                    return Reply(0, "ok", ReadArray(PatientFile(pid, "insert_clinical.json")));
                case "step/getspace":
                    {
                        var step = FindStep(Int(p, "step_id"));
                        return step == null ? Reply(1, "no such step", null) : Reply(0, "ok", new JObject { ["space_json21"] = step["space_json21"] ?? "" });
                    }
                case "step/getattachment":
                    {
                        var step = ReadArray(PatientFile(pid, "steps.json")).OfType<JObject>().FirstOrDefault(x => (int?)x["step_id"] == Int(p, "step_id"));
                        return step == null ? Reply(1, "no such step", null) : Reply(0, "ok", new JObject { ["url"] = step["attachment_url"] ?? "" });
                    }
                case "advice/getadvice":
                    {
                        string ver = Get(p, "ver_num");
                        var comments = ReadArray(PatientFile(pid, "comments.json")).Where(x => string.IsNullOrEmpty(ver) || (string)x["ver_num"] == ver);
                        return Reply(0, "ok", new JArray(comments));
                    }
                case "action" when req.Headers["model"] == "LoadPatientData":
                    return Summary(body);
                // cymeTo.ClinicalDiagnosis's clinical data (and cyleLio's clinical summary upload) use the bare base address
                case "":
                    return Clinical(req.HttpMethod == "POST", p, pid);

                // calls that change data; only under ifacesrole/
                case "upload/uploadfile" when role:
                    {
                        if (!PatientExists(pid)) return Reply(1, "no such patient", null);
                        string name = Path.GetFileName(Get(p, "file_name") ?? "");
                        if (name.Length == 0 || body.Length == 0) return Reply(1, "no file", null);
                        string rel = "uploads/" + pid + "/" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + name;
                        string file = Path.Combine(dataDir, "files", rel.Replace('/', Path.DirectorySeparatorChar));
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        File.WriteAllBytes(file, body);
                        return Reply(0, "ok", "files/" + rel);
                    }
                case "advice/addadvice" when role:
                    {
                        if (!PatientExists(pid)) return Reply(1, "no such patient", null);
                        string ver = Get(p, "ver_num");
                        var step = ReadArray(PatientFile(pid, "steps.json")).FirstOrDefault(x => (string)x["ver_num"] == ver);
                        var comment = new JObject
                        {
                            ["patient_id"] = pid,
                            ["advice_user"] = Int(p, "advice_user"),
                            ["user_id"] = Int(p, "user_id"),
                            ["model_ver"] = LeadingInt(Get(p, "model_ver")),
                            ["ver_num"] = ver,
                            ["content"] = Get(p, "content") ?? "",
                            ["content_auto"] = Get(p, "content_auto") ?? "",
                            ["is_watch"] = 0,
                            ["sub_time"] = Now(),
                            ["programme_time"] = step == null ? null : step["sub_time"],
                            ["name"] = account["name"],
                        };
                        var comments = ReadArray(PatientFile(pid, "comments.json"));
                        comments.Add(comment);
                        Write(PatientFile(pid, "comments.json"), comments);
                        return Reply(0, "ok", null);
                    }
                case "doctor/confirmstep" when role:
                case "doctor/rejectstep" when role:
                    {
                        int pass = route == "doctor/confirmstep" ? 1 : 2;
                        var steps = ReadArray(PatientFile(pid, "steps.json"));
                        var step = steps.OfType<JObject>().FirstOrDefault(x => (int?)x["step_id"] == Int(p, "sid"));
                        if (step == null) return Reply(1, "no such step", null);
                        step["confirm_flag"] = pass;
                        Write(PatientFile(pid, "steps.json"), steps);
                        Approval(pid, account, "step", Int(p, "sid"), pass);
                        return Reply(0, "ok", null);
                    }
                case "doctor/approve" when role:
                    return Approve(pid, account, "plan" + Int(p, "type"), 0, Int(p, "pass"));
                case "doctor/checkanimation" when role:
                    return Approve(pid, account, "animation" + Int(p, "type"), 0, Int(p, "pass"));
                case "patient/checkanimation" when role:
                    return Approve(pid, account, "patient", Int(p, "step"), Int(p, "pass"));
                case "doctor/approvestage" when role:
                    {
                        // status: 0 done, 2 the case has no plan to approve
                        if (!PatientExists(pid)) return Reply(1, "no such patient", null);
                        int status = ReadArray(PatientFile(pid, "steps.json")).Count == 0 ? 2 : 0;
                        if (status == 0) Approval(pid, account, "stage" + Int(p, "type"), 0, 1);
                        return Reply(0, "ok", new JObject { ["status"] = status });
                    }
                case "step/uploadstep" when role:
                    {
                        if (!PatientExists(pid)) return Reply(1, "no such patient", null);
                        var steps = ReadArray(PatientFile(pid, "steps.json"));
                        int id = steps.Select(x => (int?)x["step_id"] ?? 0).DefaultIfEmpty(0).Max() + 1;
                        steps.Add(new JObject
                        {
                            ["step_id"] = id, ["type"] = 3, ["patient_id"] = pid, ["user_id"] = Int(p, "user_id"),
                            ["ver_num"] = Int(p, "ver_num"), ["step"] = Int(p, "step"), ["model_ver"] = Get(p, "model_ver"),
                            ["cur_stage"] = Int(p, "cur_stage"), ["path"] = Relative(Get(p, "path")), ["confirm_flag"] = 0, ["sub_time"] = Now(),
                        });
                        Write(PatientFile(pid, "steps.json"), steps);
                        return Reply(0, "ok", id);
                    }
            }
            return Reply(404, "unknown call: " + route, null);
        }

        // cymeTo.ClinicalDiagnosis's clinical data: GET reads the patient's records, POST (data=<json array>&patientId=) replaces by step_num.
        static JObject Clinical(bool post, Dictionary<string, string> p, int pid)
        {
            if (!post)
            {
                IEnumerable<JToken> all = ReadArray(PatientFile(pid, "clinical.json")).ToList();
                if (p.ContainsKey("step_num")) all = all.Where(x => (int?)x["step_num"] == Int(p, "step_num"));
                return Reply(0, "ok", new JArray(all));
            }
            pid = Int(p, "patientId");
            if (!PatientExists(pid)) return Reply(1, "no such patient", null);
            var saved = ReadArray(PatientFile(pid, "clinical.json"));
            foreach (JObject item in JArray.Parse(Get(p, "data") ?? "[]"))
            {
                var old = saved.FirstOrDefault(x => (int?)x["step_num"] == (int?)item["step_num"]);
                if (old != null) saved.Remove(old);
                saved.Add(item);
            }
            Write(PatientFile(pid, "clinical.json"), saved);
            return Reply(0, "ok", null);
        }

        // LoadPatientData's 19 positions in InfomationSummary.ReloadData's order: the summary.json field, then the key of a
        // field given as one text, or the keys each object of the field is answered with (none: its own). 15 is read by nothing.
        static readonly string[][] SummaryFields =
        {
            new[] { "billing_address", "selected" }, new[] { "delivery_address", "selected" }, new[] { "treatment_options", "selected" },
            new[] { "treatment_arch" }, new[] { "move_restrictions" }, new[] { "attachments" },
            new[] { "sagittal", "right", "left", "select", "type", "gap", "gapNumber", "occlusal", "routineNumber" },
            new[] { "overjet" }, new[] { "overbite" }, new[] { "midline" }, new[] { "dental_lock" }, new[] { "tooth_space" },
            new[] { "crowding", "upper_ExpandArch", "upper_BuccalSide", "upper_IPRFront", "upper_RightBack", "upper_LeftBack",
                "lower_ExpandArch", "lower_BuccalSide", "lower_IPRFront", "lower_RightBack", "lower_LeftBack" },
            new[] { "extraction" }, new[] { "remarks" }, new string[] { null },
            new[] { "complaint_setting", "setting" }, new[] { "complaint_input", "input" }, new[] { "treatment_objective", "selected" },
        };

        // The information summary: the patient named in the body ("id,<id>$language,<n>" inside two "data" wrappings) and
        // that patient's summary.json answered as one list of text objects per position; a missing key is answered "".
        static JObject Summary(byte[] body)
        {
            string named = (string)JObject.Parse((string)JObject.Parse(Encoding.UTF8.GetString(body))["data"])["data"] ?? "";
            var q = named.Split('$').Select(x => x.Split(',')).Where(x => x.Length == 2).ToDictionary(x => x[0], x => x[1]);
            var summary = ReadObject(PatientFile(Int(q, "id"), "summary.json"));
            if (summary == null) return Reply(1, "no summary", null);
            var data = new JArray();
            foreach (string[] field in SummaryFields)
            {
                JToken v = field[0] == null ? null : summary[field[0]];
                var list = new JArray();
                if (field.Length == 2)
                    list.Add(new JObject { [field[1]] = (string)v ?? "" });
                else
                    foreach (JObject item in v is JArray ? v : v is JObject ? new JArray(v) : new JArray())
                        list.Add(new JObject((field.Length == 1 ? item.Properties().Select(x => x.Name) : field.Skip(1))
                            .Select(k => new JProperty(k, (string)item[k] ?? ""))));
                data.Add(list);
            }
            return Reply(0, "ok", data);
        }

        static JObject Approve(int pid, JObject account, string kind, int step, int pass)
        {
            if (!PatientExists(pid)) return Reply(1, "no such patient", null);
            if (pass != 1 && pass != 2) return Reply(1, "pass must be 1 or 2", null);
            Approval(pid, account, kind, step, pass);
            return Reply(0, "ok", null);
        }

        static void Approval(int pid, JObject account, string kind, int step, int pass)
        {
            var list = ReadArray(PatientFile(pid, "approvals.json"));
            list.Add(new JObject { ["kind"] = kind, ["step"] = step, ["pass"] = pass, ["user_id"] = account["user_id"], ["time"] = Now() });
            Write(PatientFile(pid, "approvals.json"), list);
        }

        static JObject Authorize(string bearer, string auth)
        {
            if (string.IsNullOrEmpty(bearer) || string.IsNullOrEmpty(auth)) return null;
            return ReadArray("accounts.json").OfType<JObject>().FirstOrDefault(a =>
                !string.IsNullOrEmpty((string)a["token"]) && bearer == "Bearer " + (string)a["token"]
                && auth == Md5((string)a["login_name"] + "_" + (string)a["user_from"] + "_" + (string)a["role_id"]));
        }

        static string Md5(string s)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));
        }

        static JObject Reply(int code, string msg, JToken data) =>
            new JObject { ["code"] = code, ["msg"] = msg, ["data"] = data ?? JValue.CreateNull() };

        // "files/..." values become full addresses of this server.
        static JToken Expand(JContainer answer)
        {
            foreach (var v in answer.DescendantsAndSelf().OfType<JValue>().Where(x => x.Type == JTokenType.String).ToList())
                if (((string)v).StartsWith("files/")) v.Value = baseUrl + (string)v;
            return answer;
        }

        // and back, for addresses kept in the folder
        static string Relative(string url) => url != null && url.StartsWith(baseUrl) ? url.Substring(baseUrl.Length) : url;

        static IEnumerable<JObject> Patients()
        {
            string dir = Path.Combine(dataDir, "patients");
            if (!Directory.Exists(dir)) return Enumerable.Empty<JObject>();
            return Directory.GetDirectories(dir).Select(d => ReadObject(Path.Combine(d, "patient.json"))).Where(x => x != null)
                .OrderBy(x => (int?)x["id"] ?? 0).ToList();
        }

        static bool PatientExists(int pid) => File.Exists(Path.Combine(dataDir, PatientFile(pid, "patient.json")));

        static JObject FindStep(int stepId)
        {
            foreach (var patient in Patients())
            {
                var step = ReadArray(PatientFile((int)patient["id"], "steps.json")).OfType<JObject>().FirstOrDefault(x => (int?)x["step_id"] == stepId);
                if (step != null) return step;
            }
            return null;
        }

        static string PatientFile(int pid, string name) => Path.Combine("patients", pid.ToString(), name);

        static JArray ReadArray(string rel)
        {
            string file = Path.Combine(dataDir, rel);
            return File.Exists(file) ? JArray.Parse(File.ReadAllText(file, Encoding.UTF8)) : new JArray();
        }

        static JObject ReadObject(string rel)
        {
            string file = Path.Combine(dataDir, rel);
            return File.Exists(file) ? JObject.Parse(File.ReadAllText(file, Encoding.UTF8)) : null;
        }

        static void Write(string rel, JToken value)
        {
            string file = Path.Combine(dataDir, rel);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, value.ToString(Formatting.Indented), new UTF8Encoding(false));
        }

        static string SafePath(string root, string rel)
        {
            string full = Path.GetFullPath(Path.Combine(root, rel));
            return full.StartsWith(Path.GetFullPath(root) + Path.DirectorySeparatorChar) ? full : null;
        }

        static void ParseForm(string s, Dictionary<string, string> p)
        {
            foreach (string pair in s.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                p[Unescape(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Unescape(pair.Substring(eq + 1));
            }
        }

        static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        static string Get(Dictionary<string, string> p, string key) => p.TryGetValue(key, out string v) ? v : null;

        static int Int(Dictionary<string, string> p, string key) => int.TryParse(Get(p, key), out int v) ? v : 0;

        // the comment table keeps model_ver as a number: its leading digits ("3" -> 3, "1.0.0.0" -> 1)
        static int LeadingInt(string s) => int.TryParse(new string((s ?? "").TakeWhile(char.IsDigit).ToArray()), out int v) ? v : 0;

        static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }
}
