/*
 * Stores one preferences file by name as text in the persistent data folder (NAME.sion).
 */
using System.IO;
using UnityEngine;

namespace Game.Services.Filesystem
{
	public class DefaultPreferencesProvider
	{
		private readonly string _name;
		private string _path;

		public DefaultPreferencesProvider(string name)
		{
			_name = name;
		}

		public void Initialize()
		{
			_path = Path.Combine(Application.persistentDataPath, _name + ".sion");
		}

		public void Release()
		{
			_path = null;
		}

		public bool PrefsExists()
		{
			return File.Exists(_path);
		}

		public string LoadPrefs()
		{
			return File.ReadAllText(_path);
		}

		public bool SavePrefs(string data)
		{
			// written aside first, so a failed write leaves the previous file whole
			string tmp = _path + ".tmp";
			File.WriteAllText(tmp, data);
			if (File.Exists(_path))
			{
				File.Delete(_path);
			}
			File.Move(tmp, _path);
			return true;
		}

		public void DeletePrefs()
		{
			if (File.Exists(_path))
			{
				File.Delete(_path);
			}
		}
	}
}
