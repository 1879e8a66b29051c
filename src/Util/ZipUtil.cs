/*
 * Unzips an in-memory archive, extracts every entry one after another into a single stream, and
 * reads the joined bytes back as one string.
 */
using System.IO;
using Ionic.Zip;

namespace Game.Util {

public static class ZipUtil {
	static void DecompressZipFileContents(byte[] bytes, Stream outstream) {
		using (var ms = new MemoryStream(bytes)) {
			using (var zipfile = ZipFile.Read(ms)) {
				foreach (ZipEntry e in zipfile) {
					e.Extract(outstream);
				}
			}
		}
	}

	public static string ReadZipContentsAsString(byte[] bytes) {
		string contents = null;

		using (var ms = new MemoryStream()) {
			DecompressZipFileContents(bytes, ms);
			// The extraction left the position at the end, so it is rewound or the reader would
			// return an empty string.
			ms.Position = 0;

			using (var sr = new StreamReader(ms)) {
				contents = sr.ReadToEnd();
			}
		}

		return contents;
	}

}

}
