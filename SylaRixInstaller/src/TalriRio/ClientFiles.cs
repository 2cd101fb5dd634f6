/*
 * Downloads, verifies, installs and launches a game client from an update server. GetManifest
 * fetches and validates the file list, Download and FileUrl fetch single files through a
 * ".partial" name, and Extract unpacks a zip while checking each listed file against its manifest
 * size and SHA-256. CopyTree, SyncMain and the readme step write to a temporary sibling file
 * first, then swap it in. Relative paths from the manifest, the zip and copied trees pass
 * SafeRelative, and on-disk targets built by Inside stay under the chosen root. SaveManifest and
 * LoadLocalManifest keep the manifest beside the install, and CleanLegacyDistribution later reads
 * it to delete leftover files whose hashes are known.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace TalriRio
{
    /// <summary>
    /// Holds one progress report: a stage label, a detail text, counts done and total, and a
    /// percentage.
    /// </summary>
    public sealed class ProgressInfo
    {
        public string Stage;
        public string Detail;
        public long Done;
        public long Total;
        public int Percent;
    }
    public static class ClientFiles
    {
        // SYLARIX_UPDATE_BASE and SYLARIX_GAME_HOST point the programs at another update server
        // and game host.
        public static readonly string UpdateBase=Environment.GetEnvironmentVariable("SYLARIX_UPDATE_BASE")??"https://game-server.example/updates";
        public static readonly string GameHost=Environment.GetEnvironmentVariable("SYLARIX_GAME_HOST")??"game-server.example";
        /// <summary>
        /// The length limit is raised to 20 MiB (20,971,520 characters) so large manifests can be
        /// deserialized; longer JSON makes Deserialize throw.
        /// </summary>
        public static readonly JavaScriptSerializer Json=new JavaScriptSerializer{MaxJsonLength=20*1024*1024};
        /// <summary>
        /// Runs once, before the first use of this class, and sets TLS 1.2 for the whole process.
        /// It replaces the protocol set rather than adding to it.
        /// </summary>
        static ClientFiles(){ServicePointManager.SecurityProtocol=SecurityProtocolType.Tls12;}
        /// <summary>
        /// Fetches manifest.json, rejects it unless it has a version and at least 1000 entries, and
        /// checks each entry's path, size and hash. It then fetches version.txt and requires the
        /// same version. If manifest.json says "1.2" but version.txt says "1.3", a publish is under
        /// way and the call throws instead of returning a mixed set.
        /// </summary>
        public static Manifest GetManifest(string updateBase)
        {
            string json=GetString(updateBase.TrimEnd('/')+"/manifest.json");
            Manifest m=Json.Deserialize<Manifest>(json);
            if(m==null || String.IsNullOrEmpty(m.version) || m.files==null || m.files.Count<1000) throw new InvalidDataException("Manifesto de atualização inválido.");
            HashSet<string> seen=new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach(FileEntry f in m.files)
            {
                SafeRelative(f.path);
                // Paths are compared case-insensitively, so "Data/A.txt" and "data/a.txt" count as
                // a duplicate. The hash must be exactly 64 characters, the hex length of a
                // SHA-256.
                if(f.size<0 || String.IsNullOrEmpty(f.sha256) || f.sha256.Length!=64 || !seen.Add(f.path)) throw new InvalidDataException("Entrada inválida no manifesto: "+f.path);
                foreach(char c in f.sha256) if(!Uri.IsHexDigit(c)) throw new InvalidDataException("Hash inválido no manifesto.");
            }
            string check=GetString(updateBase.TrimEnd('/')+"/version.txt").Trim();
            if(m.version!=check) throw new InvalidDataException("A publicação está mudando. Tente novamente em instantes.");
            return m;
        }
        /// <summary>
        /// Reads the whole response body as UTF-8. Both the connect and the read timeouts are 30
        /// seconds, and error statuses surface as a WebException from GetResponse.
        /// </summary>
        public static string GetString(string url)
        {
            HttpWebRequest req=(HttpWebRequest)WebRequest.Create(url);
            req.Timeout=30000;
            req.ReadWriteTimeout=30000;
            req.Proxy=WebRequest.DefaultWebProxy;
            using(WebResponse resp=req.GetResponse()) using(StreamReader r=new StreamReader(resp.GetResponseStream(),Encoding.UTF8)) return r.ReadToEnd();
        }
        /// <summary>
        /// Normalizes backslashes to slashes and returns the path, or throws if it could escape a
        /// root. "a\\b" becomes "a/b", while "/a", "C:x", "a//b", "./a" and "a/../b" are all
        /// rejected. Rejecting ":" also blocks drive letters and alternate data streams.
        /// </summary>
        public static string SafeRelative(string relative)
        {
            if(String.IsNullOrEmpty(relative)) throw new InvalidDataException("Caminho vazio no pacote.");
            string p=relative.Replace('\\','/');
            if(p.StartsWith("/") || p.Contains(":") || p.IndexOf('\0')>=0) throw new InvalidDataException("Caminho inválido no pacote: "+relative);
            foreach(string part in p.Split('/')) if(part.Length==0 || part=="." || part=="..") throw new InvalidDataException("Caminho inválido no pacote: "+relative);
            return p;
        }
        public static string Inside(string root,string relative)
        {
            string p=SafeRelative(relative).Replace('/',Path.DirectorySeparatorChar);
            // The trailing separator stops a sibling folder from passing the prefix check. Without
            // it, root "C:\Game" would accept "C:\GameX\file".
            string fullRoot=Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar)+Path.DirectorySeparatorChar;
            string full=Path.GetFullPath(Path.Combine(fullRoot,p));
            if(!full.StartsWith(fullRoot,StringComparison.OrdinalIgnoreCase)) throw new InvalidDataException("Caminho fora da instalação.");
            return full;
        }
        /// <summary>
        /// Returns the SHA-256 as 64 lowercase hex characters, reading the file as a stream rather
        /// than loading it into memory.
        /// </summary>
        public static string Hash(string path)
        {
            using(SHA256 sha=SHA256.Create()) using(FileStream fs=File.OpenRead(path)) return BitConverter.ToString(sha.ComputeHash(fs)).Replace("-","").ToLowerInvariant();
        }
        public static bool Matches(string path,FileEntry entry)
        {
            // The size is compared first, so the costly hash runs only for files that already have
            // the right length.
            return File.Exists(path) && new FileInfo(path).Length==entry.size && String.Equals(Hash(path),entry.sha256,StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Does a linear, case-insensitive search and throws if no entry has that path, so callers
        /// never get null.
        /// </summary>
        public static FileEntry Find(Manifest manifest,string relative)
        {
            foreach(FileEntry item in manifest.files) if(String.Equals(item.path,relative,StringComparison.OrdinalIgnoreCase)) return item;
            throw new InvalidDataException("Arquivo obrigatório ausente: "+relative);
        }
        /// <summary>
        /// Streams the response into destination+".partial" and moves it over destination only
        /// after the byte count checks out. A failed or cancelled download therefore leaves any
        /// older file in place. A stale .partial is deleted first, because the output is opened
        /// with CreateNew.
        /// </summary>
        public static void Download(string url,string destination,Action<long,long> progress,CancellationToken token)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(destination));
            string partial=destination+".partial";
            if(File.Exists(partial)) File.Delete(partial);
            HttpWebRequest req=(HttpWebRequest)WebRequest.Create(url);
            req.Timeout=30000;req.ReadWriteTimeout=60000;req.Proxy=WebRequest.DefaultWebProxy;
            using(HttpWebResponse resp=(HttpWebResponse)req.GetResponse()) using(Stream input=resp.GetResponseStream()) using(FileStream output=new FileStream(partial,FileMode.CreateNew,FileAccess.Write,FileShare.None))
            {
                if(resp.StatusCode!=HttpStatusCode.OK) throw new WebException("Falha no download: "+resp.StatusCode);
                // ContentLength is -1 when the server sends no length, so the completeness check
                // at the end is skipped in that case. If the server announces 5,000,000 bytes and
                // the stream ends at 4,000,000, an IOException is thrown.
                long total=resp.ContentLength,done=0;byte[] buffer=new byte[1024*1024];int read;
                while((read=input.Read(buffer,0,buffer.Length))>0)
                {
                    // Cancellation is checked once per buffer of up to 1 MiB, so a cancel takes
                    // effect after the current chunk is written.
                    token.ThrowIfCancellationRequested();
                    output.Write(buffer,0,read);done+=read;
                    if(progress!=null) progress(done,total);
                }
                if(total>=0 && done!=total) throw new IOException("Download incompleto. Tente novamente.");
            }
            if(File.Exists(destination)) File.Delete(destination);
            File.Move(partial,destination);
        }
        /// <summary>
        /// Escapes each path segment but keeps the slashes. "Data/My File.txt" becomes
        /// base+"/files/Data/My%20File.txt".
        /// </summary>
        public static string FileUrl(string updateBase,string relative)
        {
            string[] parts=SafeRelative(relative).Split(new char[]{'/'});
            for(int i=0;i<parts.Length;i++) parts[i]=Uri.EscapeDataString(parts[i]);
            return updateBase.TrimEnd('/')+"/files/"+String.Join("/",parts);
        }
        /// <summary>
        /// Extracts every file entry under prefix into outputRoot. When a manifest is given, each
        /// extracted file that the manifest lists is hashed while it is written, and the zip must
        /// contain every listed file. Files not in the manifest are still extracted, just not
        /// verified. A null manifest turns off all checks except the path and duplicate rules.
        /// </summary>
        public static void Extract(string zipPath,string prefix,string outputRoot,Manifest manifest,Action<int,int,string> progress,CancellationToken token)
        {
            Dictionary<string,FileEntry> expected=new Dictionary<string,FileEntry>(StringComparer.OrdinalIgnoreCase);
            // desktop.ini and Thumbs.db are left out of the expected set, so a package without
            // them still passes the completeness check at the end.
            if(manifest!=null) foreach(FileEntry item in manifest.files) if(!IsWindowsMetadata(item.path)) expected.Add(item.path,item);
            HashSet<string> seen=new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            HashSet<string> present=new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using(ZipArchive zip=ZipFile.OpenRead(zipPath))
            {
                int total=zip.Entries.Count,n=0;
                foreach(ZipArchiveEntry e in zip.Entries)
                {
                    token.ThrowIfCancellationRequested();
                    string name=e.FullName.Replace('\\','/');
                    // Directory entries are counted toward progress but not written, because each
                    // file's own folder is created just before it is written.
                    if(name.EndsWith("/")) { n++; continue; }
                    if(!name.StartsWith(prefix,StringComparison.OrdinalIgnoreCase)) throw new InvalidDataException("Entrada fora da pasta esperada: "+name);
                    string rel=SafeRelative(name.Substring(prefix.Length)),destination=Inside(outputRoot,rel);
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    FileEntry info;
                    bool verify=expected.TryGetValue(rel,out info);
                    // A duplicate is detected after the destination path is built, but before
                    // anything is written. Names that differ only in case count as duplicates.
                    if(!seen.Add(rel)) throw new InvalidDataException("Arquivo duplicado no pacote: "+rel);
                    if(verify) present.Add(rel);
                    using(Stream input=e.Open())
                    using(FileStream output=new FileStream(destination,FileMode.Create,FileAccess.Write,FileShare.None))
                    using(SHA256 sha=verify?SHA256.Create():null)
                    {
                        byte[] buffer=new byte[1024*1024];int read;long written=0;
                        while((read=input.Read(buffer,0,buffer.Length))>0)
                        {
                            token.ThrowIfCancellationRequested();
                            if(sha!=null) sha.TransformBlock(buffer,0,read,buffer,0);
                            output.Write(buffer,0,read);written+=read;
                        }
                        if(verify)
                        {
                            sha.TransformFinalBlock(new byte[0],0,0);
                            // BitConverter produces uppercase hex, which is why the comparison
                            // with the manifest ignores case.
                            string actual=BitConverter.ToString(sha.Hash).Replace("-","");
                            if(written!=info.size || !String.Equals(actual,info.sha256,StringComparison.OrdinalIgnoreCase)) throw new InvalidDataException("Arquivo corrompido: "+rel);
                        }
                    }
                    n++;
                    // Progress is reported every 32nd entry and on the last one, so callbacks stay
                    // cheap on packages with thousands of files.
                    if(progress!=null && (n%32==0 || n==total)) progress(n,total,rel);
                }
            }
            // Counts only manifest files that were actually seen, so a zip holding 999 of 1000
            // listed files fails with "999/1000".
            if(manifest!=null && present.Count!=expected.Count) throw new InvalidDataException("O pacote não contém todos os arquivos do manifesto: "+present.Count+"/"+expected.Count);
        }
        static bool IsWindowsMetadata(string path)
        {
            string name=Path.GetFileName(path.Replace('/',Path.DirectorySeparatorChar));
            return String.Equals(name,"desktop.ini",StringComparison.OrdinalIgnoreCase) || String.Equals(name,"Thumbs.db",StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Mirrors every file under source into target, keeping relative paths. Each file is copied
        /// to a ".sylarix-new" sibling and then swapped in with File.Replace or moved into place,
        /// so an existing target is never left half-written. Every source file must lie under
        /// source, because rel is cut from each name by the length of source.
        /// </summary>
        public static void CopyTree(string source,string target,Action<int,int,string> progress,CancellationToken token)
        {
            string[] files=Directory.GetFiles(source,"*",SearchOption.AllDirectories);
            for(int i=0;i<files.Length;i++)
            {
                token.ThrowIfCancellationRequested();
                string rel=files[i].Substring(source.Length).TrimStart(Path.DirectorySeparatorChar);
                string dest=Inside(target,rel);
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                string tempDest=dest+".sylarix-new";
                File.Copy(files[i],tempDest,true);
                if(File.Exists(dest)) File.Replace(tempDest,dest,null);
                else File.Move(tempDest,dest);
                // Reports on the first file (i=0 reports 1) and then every 32nd, plus the last,
                // unlike Extract, which first reports at 32.
                if(progress!=null && (i%32==0 || i+1==files.Length)) progress(i+1,files.Length,rel);
            }
        }
        /// <summary>
        /// Writes the full manifest as JSON plus a separate ASCII file that holds only the version
        /// string.
        /// </summary>
        public static void SaveManifest(string folder,Manifest manifest)
        {
            File.WriteAllText(Path.Combine(folder,".sylarix_manifest.json"),Json.Serialize(manifest),Encoding.UTF8);
            File.WriteAllText(Path.Combine(folder,".sylarix_data_version"),manifest.version,Encoding.ASCII);
        }
        /// <summary>
        /// Returns null both when no saved manifest exists and when it cannot be parsed, so callers
        /// treat a damaged file like a fresh install.
        /// </summary>
        public static Manifest LoadLocalManifest(string folder)
        {
            string path=Path.Combine(folder,".sylarix_manifest.json");
            if(!File.Exists(path)) return null;
            try{return Json.Deserialize<Manifest>(File.ReadAllText(path,Encoding.UTF8));}catch{return null;}
        }
        /// <summary>
        /// Checks the copy of Main.exe under Data against the manifest, then installs it at the top
        /// of folder if the live copy differs. It returns early when the live file already matches,
        /// so repeated calls do no writes.
        /// </summary>
        public static void SyncMain(string folder,Manifest manifest)
        {
            FileEntry source=Find(manifest,MainPath);
            string mirror=Inside(Path.Combine(folder,"Data"),MainPath);
            if(!Matches(mirror,source)) throw new InvalidDataException("Main.exe do pacote está corrompido.");
            string live=Path.Combine(folder,"Main.exe");
            if(Matches(live,source)) return;
            string tempLive=live+".sylarix-new";
            File.Copy(mirror,tempLive,true);
            // The previous executable is kept as ".sylarix-previous". A later run of
            // CleanLegacyDistribution removes it only if its hash matches a known value.
            if(File.Exists(live)) File.Replace(tempLive,live,live+".sylarix-previous");
            else File.Move(tempLive,live);
        }
        public static void LaunchGame(string folder)
        {
            string game=Path.Combine(folder,"Main.exe");
            if(!File.Exists(game)) throw new FileNotFoundException("Main.exe não encontrado.",game);
            ProcessStartInfo info=new ProcessStartInfo(game);
            // With UseShellExecute off, the game starts directly with the install folder as its
            // working directory. The launcher does not wait for it to exit.
            info.WorkingDirectory=folder;info.UseShellExecute=false;
            Process.Start(info);
        }
        public static string PlayerError(Exception error)
        {
            // Errors are mapped from most to least specific. InvalidDataException gets its own
            // text, and any other IOException falls to the file access text below it.
            if(error is WebException || error is System.Net.Sockets.SocketException) return "Não foi possível conectar. Confira a internet e tente novamente.";
            if(error is UnauthorizedAccessException) return "Sem permissão para gravar na pasta escolhida. Escolha outra pasta.";
            if(error is InvalidDataException) return "Os arquivos precisam ser verificados. Tente novamente ou use Reparar.";
            if(error is IOException) return "Não foi possível acessar os arquivos. Confira o espaço livre e feche o jogo.";
            return "Não foi possível concluir. Tente novamente ou procure suporte em game-server.example.";
        }
        /// <summary>
        /// Matches backup, log, debug-symbol and Windows metadata names by their lowercase file
        /// name. "Item.bmd.backup-before-x" matches through ".backup", and "run.log" through its
        /// suffix. Invalid paths throw from SafeRelative instead of returning false.
        /// </summary>
        public static bool IsDistributionArtifact(string relative)
        {
            string p=SafeRelative(relative).ToLowerInvariant();
            string name=Path.GetFileName(p);
            return name=="desktop.ini" || name=="thumbs.db" || name.Contains(".backup") || name.Contains(".before-") ||
                   name.EndsWith(".bak") || name.EndsWith(".log") || name.EndsWith(".pdb") || name.EndsWith(".old") || name.EndsWith(".orig");
        }
        /// <summary>
        /// Walks from path up through its parent folders to root and returns true if any existing
        /// step, root included, is a reparse point (a symlink or junction). If the walk runs out of
        /// parents without reaching root, the path is treated as linked and the caller leaves it
        /// alone.
        /// </summary>
        static bool HasLinkedParent(string root,string path)
        {
            string stop=Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar);
            for(string current=path;!String.IsNullOrEmpty(current);current=Path.GetDirectoryName(current))
            {
                if((File.Exists(current) || Directory.Exists(current)) && (File.GetAttributes(current)&FileAttributes.ReparsePoint)!=0) return true;
                if(String.Equals(current,stop,StringComparison.OrdinalIgnoreCase)) return false;
            }
            return true;
        }
        /// <summary>
        /// Deletes only a regular file with no linked parent whose content hashes to knownHash.
        /// Files the player changed, and paths that are missing or linked, stay untouched.
        /// </summary>
        static void RemoveKnownFile(string root,string relative,string knownHash)
        {
            string path=Inside(root,relative);
            if(File.Exists(path) && !HasLinkedParent(root,path) && String.Equals(Hash(path),knownHash,StringComparison.OrdinalIgnoreCase)) File.Delete(path);
        }
        /// <summary>
        /// Makes three deletion passes: a fixed table of files at the install root, the known files
        /// under Data, and any entries from the saved manifest that look like backups or logs. Each
        /// pass deletes a file only if its hash matches the expected value. Finally it writes the
        /// player readme through a temporary file, unless the readme path has a linked parent.
        /// </summary>
        public static void CleanLegacyDistribution(string folder)
        {
            string[,] legacyRoot=new string[,]{
{"RaldeBex.ps1","E61E18512B5822CA803AD9EA42E58555949996A3DA43C3666B32806C36A8396C"},
{"SylaRixUpdater.ps1","86B626E22DD897ADCC7FE4E3EED1B0DFBA24F037C0FE99A69F1E6CA4C3A1C38F"},
{"SylaRixClientBinary.ps1","741D89F773EDCE3CB790C8A41AF0333731C5465A61FAB077564708C3C7E5364A"},
{"StartClient.bat","77BADA67ECDB98FA7CD21306CD683302678B076578212C8F358D7A1749AE62DC"},
{"Main","F0C260D73C45E435EADF33384C5B997192BA5028978DCE140B36DB442625E8B1"},
{"RaldeBex.exe.sylarix-previous","C21DA29DCB1B388A4EA057688BE2BCC5CE1D6861B6D30F944D44A63DA05B8F2E"},
{"Main.exe.sylarix-previous","9D763D42DBB8EA5421C933A4FA4E5E5F8E96CD34AD3BE33036F0EC121638A173"}};
            for(int i=0;i<legacyRoot.GetLength(0);i++) RemoveKnownFile(folder,legacyRoot[i,0],legacyRoot[i,1]);
            foreach(FileEntry known in LegacyDistribution.Files) RemoveKnownFile(folder,"Data/"+known.path,known.sha256);
            Manifest local=LoadLocalManifest(folder);
            // Entries from the saved manifest are also mapped under "Data/", and they are removed
            // only if they still match their recorded hash.
            if(local!=null && local.files!=null) foreach(FileEntry entry in local.files) if(IsDistributionArtifact(entry.path)) RemoveKnownFile(folder,"Data/"+entry.path,entry.sha256);
            string readme=Inside(folder,"LEIA-ME-SYLARIX.txt");
            if(!HasLinkedParent(folder,readme))
            {
                string temp=readme+".sylarix-new";
                // A linked temporary path is refused with an IOException instead of being written
                // through.
                if(HasLinkedParent(folder,temp)) throw new IOException("Arquivo indisponível.");
                // Written as UTF-8 without a byte order mark.
                File.WriteAllText(temp,PlayerReadme,new UTF8Encoding(false));
                if(File.Exists(readme)) File.Replace(temp,readme,null);
                else File.Move(temp,readme);
            }
        }
        /// <summary>
        /// Manifest-relative paths use forward slashes. MainPath is looked up with Find, and under
        /// Data by SyncMain.
        /// </summary>
        public const string MainPath="SylaRixClient/Main.exe";
        public const string LauncherPath="SylaRixClient/RaldeBex.exe";
        public const string PlayerReadme="SYLARIX PARA PC\r\n\r\n1. Abra RaldeBex.exe ou o atalho SylaRix.\r\n2. Escolha a resolução e o modo janela ou tela cheia no launcher.\r\n3. Aguarde a verificação automática e clique em JOGAR AGORA.\r\n4. Use REPARAR se algum arquivo apresentar problema.\r\n5. O idioma padrão é Português BR.\r\n\r\nNovidades e suporte: https://game-server.example\r\n";
    }
    /// <summary>
    /// Lists known leftover files under Data, each with the SHA-256 its content must have before
    /// CleanLegacyDistribution deletes it. Two names may share a hash when they hold the same
    /// content.
    /// </summary>
    static class LegacyDistribution
    {
        internal static readonly FileEntry[] Files=new FileEntry[]{
new FileEntry{path="Local/Eng/Item_eng.bmd.backup-before-custom-class-names-20260908-135519",sha256="7601363d27cdf46b880f530eb27425ba582c92d066bb834263cefd8f8ec8526b"},
new FileEntry{path="Local/Eng/Item_eng.bmd.backup-before-custom-class-names-20260908-140522",sha256="e971a59875b5b484667a95c7132a893ceac27c4e95cfa9699334160c8cc79ba5"},
new FileEntry{path="Local/Eng/Item_eng.bmd.backup-before-custom-class-names-20260908-150928",sha256="e971a59875b5b484667a95c7132a893ceac27c4e95cfa9699334160c8cc79ba5"},
new FileEntry{path="Local/Eng/Item_eng.bmd.backup-before-custom-class-names-20260908-151348",sha256="bbd6365a8b594078006c7d401d5b666e5c9ccc18be66e4f77612f919916ec8d5"},
new FileEntry{path="Local/Eng/Item_eng.bmd.backup-before-custom-class-names-20260908-183145",sha256="820131c23b70811f0c5c1776970ff751ca8dd7993cadfc32ea86da18f9344f2e"},
new FileEntry{path="Local/Eng/Item_eng.bmd.before-classic-item-names-english-20260907",sha256="11482d0ce2058d73b515a110df16daffb8ccde6fd91efe9c6f0befcb80544014"},
new FileEntry{path="Local/Eng/ItemSetOption_eng.bmd.backup-before-dragon-knight-set-20260908-123217",sha256="6e7593f21cb0d459a27641f01463e8a2f02a54dbe3be4ec5bbd6bee264d257fd"},
new FileEntry{path="Local/Eng/ItemSetOption_eng.bmd.backup-before-drakon-20260908-210257",sha256="c7b2ac18d1129fcff1c740699a26156dc92541595aecbdafefbae81742b83828"},
new FileEntry{path="Local/Eng/ItemTooltip_eng.bmd.backup-before-custom-class-tooltip-20260908-135525",sha256="db07af2c340eaaa876dd0f3b5635070f785cc9393f05ad6440e5c82c25063767"},
new FileEntry{path="Local/Eng/ItemTooltip_eng.bmd.backup-before-custom-class-tooltip-20260908-140527",sha256="e77f387b200acf56fbd62138a53e300dd290802fe115b170e1de456ed6e5b882"},
new FileEntry{path="Local/Eng/ItemTooltip_eng.bmd.backup-before-custom-class-tooltip-20260908-150933",sha256="e29cb58b3aec7a86848a286b1b98bac162bd9acf8ea1d416743e3515e009f205"},
new FileEntry{path="Local/Eng/ItemTooltip_eng.bmd.backup-before-custom-class-tooltip-20260908-151353",sha256="e2f90729c97fad1b0fe7b9ef62c6a8706e0b3345759ee09e3255a89fdf487fba"},
new FileEntry{path="Local/Eng/ItemTooltip_eng.bmd.backup-before-custom-class-tooltip-20260908-183150",sha256="737b0beba30e07499aba6b6bd6946b34bebe8b188381fcd8096621d28801f628"},
new FileEntry{path="Local/Eng/ItemTooltip_eng.bmd.backup-before-type-index-patch-20260908-125549",sha256="10ff976397f7aa6804b5aab213cee943fcb18d2f583465d38b6f7779f3974444"},
new FileEntry{path="Local/Eng/ItemTooltip_eng.bmd.backup-before-type-index-patch-20260908-150902",sha256="e77f387b200acf56fbd62138a53e300dd290802fe115b170e1de456ed6e5b882"},
new FileEntry{path="Local/Eng/ItemTooltip_eng.bmd.backup-before-type-index-patch-20260908-151359",sha256="27a52f8ae51c7d9cd7f9368088694951d2d0e675cb1d72574ff4774d4778a4f8"},
new FileEntry{path="Local/Eng/Npcname(eng).txt.backup-before-boss-names-20260907-141839",sha256="27a3d465bd3c2e3f26eb337abe4759a5a38098655d81a8ecede004befe53c293"},
new FileEntry{path="Local/Eng/Npcname(eng).txt.backup-before-boss-names-20260907-141851",sha256="27a3d465bd3c2e3f26eb337abe4759a5a38098655d81a8ecede004befe53c293"},
new FileEntry{path="Local/Eng/Npcname(Eng).txt.backup-before-server-english-names-20260908-084620",sha256="461be82161441d03ee28ff16ec971b614c8ea01f95117b84da548d5a53205a84"},
new FileEntry{path="Local/Eng/Npcname(Eng).txt.backup-before-server-english-names-20260908-084656",sha256="94161341cb5b79e1682ace4dd266bd25d7f931b83015efe5f4c9f3d4d63759b3"},
new FileEntry{path="Local/Por/Text_Por.txt.revisao.log",sha256="95f6e3ca7ddc2782636e72422bd204d5e91997ef99c57739d61b31b5c33df946"},
new FileEntry{path="Local/Spn/Npcname(Spn).txt.backup-before-boss-names-20260907-141851",sha256="27a3d465bd3c2e3f26eb337abe4759a5a38098655d81a8ecede004befe53c293"}};
    }
    /// <summary>
    /// One manifest entry: a slash-separated relative path, a byte size and a hex SHA-256. The
    /// lowercase property names are the JSON keys the serializer reads and writes.
    /// </summary>
    public sealed class FileEntry
    {
        public string path{get;set;}
        public long size{get;set;}
        public string sha256{get;set;}
    }
    /// <summary>
    /// A published file set: the version that version.txt must repeat and the list of files.
    /// GetManifest requires at least 1000 files.
    /// </summary>
    public sealed class Manifest
    {
        public string version{get;set;}
        public List<FileEntry> files{get;set;}
    }
}
