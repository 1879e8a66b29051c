/*
 * Stores saved games in the Saves folder of the persistent data folder: each save is ID.sion (its
 * SION text) with its screenshot beside it as ID.png. Anonymous images go to the Screenshots folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Game.Services.Filesystem
{
	public class DefaultSaveGameProvider
	{
		public const string SAVE_EXTENSION = ".sion";
		public const string IMAGE_EXTENSION = ".png";

		private string _savesdir;
		private string _imagesdir;

		public void Initialize()
		{
			// The Screenshots folder is only made when SaveScreenshot first writes to it, while
			// the Saves folder is made here, so the other methods can assume it exists.
			_savesdir = Path.Combine(Application.persistentDataPath, "Saves");
			_imagesdir = Path.Combine(Application.persistentDataPath, "Screenshots");
			Directory.CreateDirectory(_savesdir);
		}

		public void Release()
		{
			_savesdir = null;
			_imagesdir = null;
		}

		private string SavePath(string id) { return Path.Combine(_savesdir, id + SAVE_EXTENSION); }
		/// <summary>
		/// The screenshot has the same base name as the save and sits in the Saves folder, so save
		/// "slot1" is slot1.sion with slot1.png beside it.
		/// </summary>
		private string ImagePath(string id) { return Path.Combine(_savesdir, id + IMAGE_EXTENSION); }

		public List<FileInfo> GetSaveFiles()
		{
			return new DirectoryInfo(_savesdir).GetFiles("*" + SAVE_EXTENSION).ToList();
		}

		public bool GameExists(string id)
		{
			return File.Exists(SavePath(id));
		}

		public void DeleteGame(string id)
		{
			File.Delete(SavePath(id));
			// The screenshot is optional, so it is only deleted after checking that it exists.
			if (File.Exists(ImagePath(id)))
			{
				File.Delete(ImagePath(id));
			}
		}

		public bool SaveGameAndScreenshot(string id, string data, byte[] image)
		{
			File.WriteAllText(SavePath(id), data);
			// With a null image, any screenshot left from an earlier save under this id stays in
			// place.
			if (image != null)
			{
				File.WriteAllBytes(ImagePath(id), image);
			}
			// The method returns true on every return; a failed write surfaces as an exception
			// instead.
			return true;
		}

		public string LoadGame(string id)
		{
			return File.ReadAllText(SavePath(id));
		}

		public Texture2D LoadScreenshot(string id)
		{
			if (!File.Exists(ImagePath(id)))
			{
				return null;
			}
			// LoadImage resizes the texture to the PNG's own size, so the 0 by 0 starting size
			// does not matter.
			var texture = new Texture2D(0, 0);
			texture.LoadImage(File.ReadAllBytes(ImagePath(id)));
			return texture;
		}

		public bool SaveScreenshot(string name, byte[] image)
		{
			Directory.CreateDirectory(_imagesdir);
			File.WriteAllBytes(Path.Combine(_imagesdir, name + IMAGE_EXTENSION), image);
			return true;
		}
	}
}
