// Stand-in for the maker's framework: a named archive of files (a zip, or a folder of the resource folder).
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace kairo.unity.util
{
	public class JarInflater
	{
		private readonly Dictionary<string, byte[]> files_ = new Dictionary<string, byte[]>();
		private string folder_;

		/** An archive from zip bytes; null gives an empty archive. */
		public JarInflater(byte[] zip)
		{
			if (zip != null) ReadZip(new MemoryStream(zip));
		}

		/** The archive name under the resource folder: the folder resDir_/name, or the zip resDir_/name(.zip). */
		public JarInflater(string name)
		{
			string path = Path.Combine(HostBridge.resDir_, name);
			if (Directory.Exists(path)) folder_ = path;
			else if (File.Exists(path)) ReadZip(File.OpenRead(path));
			else if (File.Exists(path + ".zip")) ReadZip(File.OpenRead(path + ".zip"));
			else throw new FileNotFoundException("archive not found", path);
		}

		/** The archive name under the resource folder as zip bytes (a folder is zipped, a zip is read as it is); null when missing. */
		public static byte[] Pack(string name)
		{
			string path = Path.Combine(HostBridge.resDir_, name);
			if (File.Exists(path)) return File.ReadAllBytes(path);
			if (File.Exists(path + ".zip")) return File.ReadAllBytes(path + ".zip");
			if (!Directory.Exists(path)) return null;
			using (var ms = new MemoryStream())
			{
				using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				{
					foreach (string f in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
					{
						string entry = Path.GetRelativePath(path, f).Replace('\\', '/');
						using (Stream s = zip.CreateEntry(entry).Open())
						{
							byte[] b = File.ReadAllBytes(f);
							s.Write(b, 0, b.Length);
						}
					}
				}
				return ms.ToArray();
			}
		}

		private void ReadZip(Stream stream)
		{
			using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
			{
				foreach (ZipArchiveEntry e in zip.Entries)
				{
					if (e.FullName.EndsWith("/")) continue;
					using (Stream s = e.Open())
					using (var ms = new MemoryStream())
					{
						s.CopyTo(ms);
						files_[e.FullName] = ms.ToArray();
					}
				}
			}
		}

		public bool Exist(string name) { return GetData(name) != null; }

		/** The bytes of the file, or null when the archive has none of that name. */
		public byte[] GetData(string name)
		{
			if (name == null) return null;
			byte[] b;
			if (files_.TryGetValue(name, out b)) return b;
			if (folder_ != null)
			{
				string p = Path.Combine(folder_, name);
				if (File.Exists(p)) return File.ReadAllBytes(p);
			}
			return null;
		}

		public void Close() { files_.Clear(); folder_ = null; }
	}
}
