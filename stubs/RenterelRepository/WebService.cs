// Replacement for the client of the Renterel repository web service, which can't be had here.
// Written from its callers (Administratie, frmFileManager, frmRepoManager, Templates) only; it does
// the work itself on a local folder instead of on a server.
//
// The folder: app setting "repository.folder" (appSettings in Renterel.exe.config); without it
// <user's application data>/Renterel/repository (on Mono ~/.config/Renterel/repository). Below it:
//   files/<owner>/...          the stored files; the first folder of a path is the owner's RenterelID,
//                              e.g. "12\backup.db3" belongs to account 12
//   metadata/<same path>       per file: <metadata><dispname/><type/><desc/></metadata> as handed in
//   access/<folder path>.xml   access granted on a folder by its owner:
//                              <pins><pin><volgnr>34</volgnr><pin>1234</pin><access>rw</access></pin></pins>
// The owner has "rw" on its own folders. Another account gets the access of the entry with its
// volgnr on the folder or the nearest folder above it, if its pins ("volgnr/pin|...", the
// Administratie.Pins setting) hold the owner's volgnr with that pin.
// GetFilesAndFolders gives <filesystem> with a <dir name dispname access arproid> per folder
// (name = path below files/, with \ between folders) holding <file name dispname type size date
// dir access arproid/> (size in KB, date as xml date). GetAccounts gives
// <accounts><account><volgnr>12</volgnr></account>...</accounts>, one per owner folder; an account
// gets its folder the first time it lists the repository.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;

namespace Renterel.BusinessLayer.RenterelRepository
{
    using MelriNor;
    using MelriNor.Xml;

    public class WebService : Component
    {
        private static string Root
        {
            get
            {
                string folder = ConfigurationManager.AppSettings["repository.folder"];
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Renterel"), "repository");
                return folder;
            }
        }

        private static string[] Split(string path)
        {
            return path.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string Local(string part, string[] segments, int count)
        {
            string result = Path.Combine(Root, part);
            for (int i = 0; i < count; i++)
                result = Path.Combine(result, segments[i]);
            return result;
        }

        private static string Local(string part, string path)
        {
            string[] s = Split(path);
            return Local(part, s, s.Length);
        }

        private static Document Permissions(string[] folder, int count)
        {
            string fn = Local("access", folder, count) + ".xml";
            return File.Exists(fn) ? new Document(File.ReadAllText(fn)) : new Document("<pins/>");
        }

        /// <summary>
        /// The access ("rw", "r", ...) the account has on a folder, "" for none.
        /// </summary>
        private static string Access(string pins, string renterelID, string[] folder, int count)
        {
            if (count == 0)
                return "";
            if (folder[0] == renterelID)
                return "rw";
            List<string> known = new List<string>(pins.Split('|'));
            for (int n = count; n > 0; n--)
                foreach (Node p in Permissions(folder, n).Root.SelectNodes("pin"))
                    if (p.GetText("volgnr") == renterelID)
                        return known.Contains(folder[0] + "/" + p.GetText("pin")) ? p.GetText("access") : "";
            return "";
        }

        private static bool Allowed(string pins, string renterelID, string access, string[] folder, int count)
        {
            string granted = Access(pins, renterelID, folder, count);
            if (granted.Length == 0)
                return false;
            foreach (char c in access)
                if (granted.IndexOf(c) < 0)
                    return false;
            return true;
        }

        private static bool FileAllowed(string pins, string renterelID, string access, string fileName)
        {
            string[] s = Split(fileName);
            return Allowed(pins, renterelID, access, s, s.Length - 1);
        }

        public bool UploadFile(string pins, string renterelID, string fileName, byte[] data, string metadata)
        {
            if (!FileAllowed(pins, renterelID, "w", fileName))
                return false;
            string fn = Local("files", fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(fn));
            File.WriteAllBytes(fn, data);
            return SetMetadata(pins, renterelID, fileName, metadata);
        }

        public bool DeleteFile(string pins, string renterelID, string fileName)
        {
            string fn = Local("files", fileName);
            if (!FileAllowed(pins, renterelID, "w", fileName) || !File.Exists(fn))
                return false;
            File.Delete(fn);
            File.Delete(Local("metadata", fileName));
            return true;
        }

        public byte[] DownloadFile(string pins, string renterelID, string fileName)
        {
            string fn = Local("files", fileName);
            if (!FileAllowed(pins, renterelID, "r", fileName) || !File.Exists(fn))
                return null;
            return File.ReadAllBytes(fn);
        }

        /// <summary>
        /// path is the file; it gets the name newName in its folder, and a display name equal to
        /// oldName becomes newName too. An existing newName is not overwritten.
        /// </summary>
        public bool RenameFile(string pins, string renterelID, string path, string oldName, string newName)
        {
            string[] s = Split(path);
            string fn = Local("files", path);
            string target = Path.Combine(Path.GetDirectoryName(fn), newName);
            if (!Allowed(pins, renterelID, "w", s, s.Length - 1) || !File.Exists(fn) || File.Exists(target))
                return false;
            string newPath = string.Join("\\", s, 0, s.Length - 1) + "\\" + newName;
            Document meta = Metadata(path);
            if (meta.Root.GetText("dispname") == oldName)
                meta.Root.SetText("dispname", newName);
            File.Move(fn, target);
            File.Delete(Local("metadata", path));
            return SetMetadata(pins, renterelID, newPath, meta.OuterXml);
        }

        public string GetFilesAndFolders(string pins, string renterelID, bool ownOnly)
        {
            string files = Path.Combine(Root, "files");
            Directory.CreateDirectory(Path.Combine(files, renterelID));
            Document xd = new Document("<filesystem/>");
            string[] dirs = Directory.GetDirectories(files, "*", SearchOption.AllDirectories);
            Array.Sort(dirs, StringComparer.Ordinal);
            foreach (string dir in dirs)
            {
                string name = dir.Substring(files.Length + 1).Replace(Path.DirectorySeparatorChar, '\\');
                string[] s = Split(name);
                string access = Access(pins, renterelID, s, s.Length);
                if (access.Length == 0 || (ownOnly && s[0] != renterelID))
                    continue;
                Node nd = xd.Root.AppendChild("dir", "", "name", name, "dispname", name, "access", access, "arproid", s[0]);
                foreach (string f in Directory.GetFiles(dir))
                {
                    FileInfo fi = new FileInfo(f);
                    Document meta = Metadata(name + "\\" + fi.Name);
                    long kb = (fi.Length + 1023) / 1024;
                    nd.AppendChild("file", "", "name", fi.Name, "dispname", meta.Root.GetText("dispname", fi.Name), "type", meta.Root.GetText("type"),
                        "size", kb.ToString(System.Globalization.CultureInfo.InvariantCulture), "date", Conversions.ToXmlDate(fi.LastWriteTime),
                        "dir", name, "access", access, "arproid", s[0]);
                }
            }
            return xd.OuterXml;
        }

        /// <summary>
        /// There is no account to test access for, so this only tells whether the file is stored.
        /// </summary>
        public bool FileExists(string pins, string fileName)
        {
            return File.Exists(Local("files", fileName));
        }

        /// <summary>
        /// The stored metadata; a stored file without it gets its name as dispname and type "file".
        /// No access or no file gives "".
        /// </summary>
        public string GetMetadata(string pins, string renterelID, string fileName)
        {
            if (!FileAllowed(pins, renterelID, "r", fileName) || !File.Exists(Local("files", fileName)))
                return "";
            return Metadata(fileName).OuterXml;
        }

        private static Document Metadata(string fileName)
        {
            string mf = Local("metadata", fileName);
            if (File.Exists(mf))
                return new Document(File.ReadAllText(mf));
            Document xd = new Document("<metadata/>");
            xd.Root.AppendChild("dispname", Path.GetFileName(Local("files", fileName)));
            xd.Root.AppendChild("type", "file");
            xd.Root.AppendChild("desc", "");
            return xd;
        }

        /// <summary>
        /// Empty metadata removes what was stored.
        /// </summary>
        public bool SetMetadata(string pins, string renterelID, string fileName, string metadata)
        {
            string mf = Local("metadata", fileName);
            if (!FileAllowed(pins, renterelID, "w", fileName) || !File.Exists(Local("files", fileName)))
                return false;
            if (string.IsNullOrEmpty(metadata))
            {
                File.Delete(mf);
                return true;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(mf));
            File.WriteAllText(mf, metadata);
            return true;
        }

        public string GetAccounts()
        {
            Document xd = new Document("<accounts/>");
            string files = Path.Combine(Root, "files");
            if (Directory.Exists(files))
                foreach (string dir in Directory.GetDirectories(files))
                    xd.Root.AppendChild("account").AppendChild("volgnr", Path.GetFileName(dir));
            return xd.OuterXml;
        }

        /// <summary>
        /// Only the owner of a folder grants access on it; an earlier grant to volgNr is replaced.
        /// </summary>
        public bool SetPermissions(string renterelID, string dirName, string volgNr, string pin, string access)
        {
            string[] s = Split(dirName);
            if (s.Length == 0 || s[0] != renterelID)
                return false;
            Document xd = Permissions(s, s.Length);
            foreach (Node p in xd.Root.SelectNodes("pin"))
                if (p.GetText("volgnr") == volgNr)
                    p.Remove();
            Node n = xd.Root.AppendChild("pin");
            n.AppendChild("volgnr", volgNr);
            n.AppendChild("pin", pin);
            n.AppendChild("access", access);
            return Save(s, xd);
        }

        public bool RemovePermissions(string renterelID, string dirName, string[] volgNrs)
        {
            string[] s = Split(dirName);
            if (s.Length == 0 || s[0] != renterelID)
                return false;
            Document xd = Permissions(s, s.Length);
            foreach (Node p in xd.Root.SelectNodes("pin"))
                if (Array.IndexOf(volgNrs, p.GetText("volgnr")) >= 0)
                    p.Remove();
            return Save(s, xd);
        }

        private static bool Save(string[] folder, Document xd)
        {
            string fn = Local("access", folder, folder.Length) + ".xml";
            Directory.CreateDirectory(Path.GetDirectoryName(fn));
            File.WriteAllText(fn, xd.OuterXml);
            return true;
        }

        /// <summary>
        /// The grants on a folder (see the file top), for its owner only; anyone else gets &lt;pins/&gt;.
        /// </summary>
        public string GetPins(string renterelID, string dirName)
        {
            string[] s = Split(dirName);
            if (s.Length == 0 || s[0] != renterelID)
                return "<pins/>";
            return Permissions(s, s.Length).OuterXml;
        }

        /// <summary>
        /// folder may also be a file's path; its own and the folders above it are looked at.
        /// </summary>
        public bool TestAccess(string pins, string renterelID, string access, string folder)
        {
            string[] s = Split(folder);
            return Allowed(pins, renterelID, access, s, s.Length);
        }
    }

    // Named by the *CompletedEventHandler delegates of the web service; nothing raises them.
    public class DeleteFileCompletedEventArgs : EventArgs { }
    public class DownloadFileCompletedEventArgs : EventArgs { }
    public class FileExistsCompletedEventArgs : EventArgs { }
    public class GetAccountsCompletedEventArgs : EventArgs { }
    public class GetFilesAndFoldersCompletedEventArgs : EventArgs { }
    public class GetMetadataCompletedEventArgs : EventArgs { }
    public class GetPinsCompletedEventArgs : EventArgs { }
    public class KnockKnockCompletedEventArgs : EventArgs { }
    public class RemovePermissionsCompletedEventArgs : EventArgs { }
    public class RenameFileCompletedEventArgs : EventArgs { }
    public class SetMetadataCompletedEventArgs : EventArgs { }
    public class SetPermissionsCompletedEventArgs : EventArgs { }
    public class TestAccessCompletedEventArgs : EventArgs { }
    public class UploadFileCompletedEventArgs : EventArgs { }
    public class UploadFilePartCompletedEventArgs : EventArgs { }
}
