// Stand-in for the game's patch server (the CDN the launcher downloads from): the static files of the first scene's patcher
// (Torvaria.ResourcesDownloader, ComparePatchTabel, WWWDownloader), generated from a small patch description.
//   GET /table/<channel>/version.xml                  DATA/ACTIVE: client_version, google, onestore (APK version codes), daily_bonus
//   GET /table/<gid>/<event file>.xml                 DATA/ACTIVE: what a handler file makes (Events), else empty: no event running (EventXmls)
//   GET /patch/<channel>/PatchTable.xml               PatchTable: Version, PatchTableDatas/PatchTableData (Name, Ver, VersionName, IsText, Size, IsZip)
//   GET /patch/<channel>/OpeningPatchTable.xml        the same form, the opening's bundles
//   GET /patch/<channel>/AssetBundleDependencyInfo.xml AssetBundleDependencyInfo: Version, Count, DependencyInfos/DependencyInfo (Name, Path, Version)
//   GET /patch/<channel>/<Name>.unity3d (or <Name> when IsZip)   the bundle files
// <channel> is dev, test or pub (all the same here). The XML is in the form XmlSerializer reads into the client's classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace Torvaria.GameServer
{
    /// <summary>The patch description and the files made from it. Change it (or Bundles) and the files follow.</summary>
    public class PatchFiles
    {
        public class Bundle
        {
            public string Name;             // the table's Name (no .unity3d); for a zip the file name itself
            public string Path;             // the resource path the dependency info maps to it (lower case)
            public int Ver = 1;
            public float VersionName = 1f;
            public bool IsText;
            public bool IsZip;
            public byte[] Data;             // the file served
        }

        static readonly string[] Channels = { "dev", "test", "pub" };

        /// version.xml: the client version the server wants (a newer one than the client's makes the patcher stop: update the app).
        public string ClientVersion = Setting.Get("TORVARIA_PATCH_CLIENT_VERSION", "1.0.1");
        /// version.xml: the APK version codes per store; above the client's versionCode the launcher sends the player to the store.
        public int ApkVersion = Setting.Int("TORVARIA_PATCH_APK_VERSION", 1);
        public int DailyBonus = 0;
        /// The patch number in the tables.
        public int Version = Setting.Int("TORVARIA_PATCH_VERSION", 1);
        /// The bundles of the patch table (and of the dependency info).
        public readonly List<Bundle> Bundles = new List<Bundle>();
        /// The bundles of the opening patch table.
        public readonly List<Bundle> Opening = new List<Bundle>();

        /// The default patch: one tiny bundle as a .unity3d file and one in a zip (TORVARIA_PATCH_VER bumps their version).
        public PatchFiles()
        {
            int ver = Setting.Int("TORVARIA_PATCH_VER", 1);
            Bundles.Add(new Bundle { Name = "patchtest", Path = "patchtest", Ver = ver, Data = BundleBytes("patchtest", ver) });
            Bundles.Add(new Bundle { Name = "patchzip.zip", Path = "patchzip", Ver = ver, IsZip = true, Data = Zip("patchzip.unity3d", BundleBytes("patchzip", ver)) });
            Opening.Add(new Bundle { Name = "opening", Path = "opening", Ver = ver, Data = BundleBytes("opening", ver) });
        }

        /// A placeholder bundle: a few bytes that name it (the engine stand-in's bundles are placeholders).
        public static byte[] BundleBytes(string name, int ver)
        {
            return Encoding.ASCII.GetBytes("UnityFS\0torvaria-" + name + "-" + ver);
        }

        public static byte[] Zip(string entryName, byte[] data)
        {
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    var e = zip.CreateEntry(entryName);
                    using (var s = e.Open()) s.Write(data, 0, data.Length);
                }
                return ms.ToArray();
            }
        }

        /// The file at a request path, or null (not a patch file).
        public byte[] Get(string path)
        {
            string[] parts = (path ?? "").Trim('/').Split('/');
            int gid;
            if (parts.Length == 3 && parts[0] == "table" && int.TryParse(parts[1], out gid))
            {
                Func<byte[]> make;
                string name = WebUtility.UrlDecode(parts[2]);
                return !EventFiles.Contains(name) ? null : Events.TryGetValue(name, out make) ? make() : EventXml();
            }
            if (parts.Length != 3 || !Channels.Contains(parts[1], StringComparer.OrdinalIgnoreCase)) return null;
            string file = WebUtility.UrlDecode(parts[2]);
            if (parts[0] == "table")
                return file == "version.xml" ? VersionXml() : null;
            if (parts[0] != "patch") return null;
            switch (file)
            {
                case "PatchTable.xml": return TableXml(Bundles);
                case "OpeningPatchTable.xml": return TableXml(Opening);
                case "AssetBundleDependencyInfo.xml": return DependencyXml();
            }
            foreach (Bundle b in Bundles.Concat(Opening))
                if (FileName(b) == file) return b.Data;
            return null;
        }

        public static string FileName(Bundle b) { return b.IsZip ? b.Name : b.Name + ".unity3d"; }

        /// Answers GET /patch/... and /table/... (a missing file is 404); false for every other path.
        public bool TryServe(HttpListenerContext ctx, Action<string> log)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (!path.StartsWith("/patch/") && !path.StartsWith("/table/")) return false;
            byte[] data = Get(path);
            if (log != null) log("GET " + path + " -> " + (data != null ? data.Length + " bytes" : "404"));
            if (data == null) ctx.Response.StatusCode = 404;
            else
            {
                ctx.Response.ContentType = path.EndsWith(".xml") ? "text/xml; charset=utf-8" : "application/octet-stream";
                ctx.Response.ContentLength64 = data.Length;
                ctx.Response.OutputStream.Write(data, 0, data.Length);
            }
            ctx.Response.Close();
            return true;
        }

        /// The event files of a server group (EventXmls.FileName / UpdateFileName): GET /table/<gid>/<file>.
        static readonly string[] EventFiles = { "open_package_data.xml", "chapter_reward_star.xml", "month_pay.xml",
            "crystal_double_event.xml", "server_open_rollbook.xml", "open_event_data.xml" };

        /// Event files a handler file makes (by file name); the others have no event running.
        public readonly Dictionary<string, Func<byte[]>> Events = new Dictionary<string, Func<byte[]>>();

        /// An event file with no event running: DATA/ACTIVE, empty (no EVENT, CHAPTER... under it).
        public static byte[] EventXml()
        {
            return Write(w => { w.WriteStartElement("DATA"); w.WriteStartElement("ACTIVE"); w.WriteEndElement(); w.WriteEndElement(); });
        }

        public byte[] VersionXml()
        {
            return Write(w =>
            {
                w.WriteStartElement("DATA");
                w.WriteStartElement("ACTIVE");
                w.WriteElementString("client_version", ClientVersion);
                w.WriteElementString("google", ApkVersion.ToString());
                w.WriteElementString("onestore", ApkVersion.ToString());
                w.WriteElementString("daily_bonus", DailyBonus.ToString());
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        public byte[] TableXml(List<Bundle> bundles)
        {
            return Write(w =>
            {
                w.WriteStartElement("PatchTable");
                w.WriteElementString("Version", Version.ToString());
                w.WriteStartElement("PatchTableDatas");
                foreach (Bundle b in bundles)
                {
                    w.WriteStartElement("PatchTableData");
                    w.WriteElementString("Name", b.Name);
                    w.WriteElementString("Ver", b.Ver.ToString());
                    w.WriteElementString("VersionName", XmlConvert.ToString(b.VersionName));
                    w.WriteElementString("IsText", XmlConvert.ToString(b.IsText));
                    w.WriteElementString("Size", b.Data.Length.ToString());
                    w.WriteElementString("IsZip", XmlConvert.ToString(b.IsZip));
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        public byte[] DependencyXml()
        {
            var all = Bundles.Concat(Opening).ToList();
            return Write(w =>
            {
                w.WriteStartElement("AssetBundleDependencyInfo");
                w.WriteElementString("Version", Version.ToString());
                w.WriteElementString("Count", all.Count.ToString());
                w.WriteStartElement("DependencyInfos");
                foreach (Bundle b in all)
                {
                    w.WriteStartElement("DependencyInfo");
                    w.WriteElementString("Name", b.IsZip ? System.IO.Path.GetFileNameWithoutExtension(b.Name) : b.Name);
                    w.WriteElementString("Path", b.Path);
                    w.WriteElementString("Version", b.Ver.ToString());
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            });
        }

        public static byte[] Write(Action<XmlWriter> body)
        {
            using (var ms = new MemoryStream())
            {
                using (var w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
                {
                    w.WriteStartDocument();
                    body(w);
                    w.WriteEndDocument();
                }
                return ms.ToArray();
            }
        }
    }
}
