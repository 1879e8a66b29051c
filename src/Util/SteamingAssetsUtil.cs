/*
 * Loads data files from the StreamingAssets folder on a later frame and hands their contents to a
 * callback: text kinds as a string, PNG files as bytes, SION files parsed into a Hashtable. The
 * path is given without extension; the resource kind adds it (see EXTENSIONS).
 */
using System;
using System.Collections;
using System.IO;
using Game.Services;
using MideTra.SION;
using UnityEngine;

namespace Game.Util
{
    public static class SteamingAssetsUtil
    {
        private static CoroutineRunner _runner;

        private static CoroutineRunner runner
        {
            get
            {
                if (_runner == null)
                {
                    var go = new GameObject("Streaming Assets Loader");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    _runner = go.AddComponent<CoroutineRunner>();
                }
                return _runner;
            }
        }

        public static string GetExtension(ResourceType type)
        {
            switch (type)
            {
                case ResourceType.JSONFile: return ".json";
                case ResourceType.SIONFile: return ".sion";
                case ResourceType.TextZip: return ".zip";
                case ResourceType.PrologFile: return ".pl";
                case ResourceType.PngFile: return ".png";
                default: return ".txt";
            }
        }

        public static string GetFullPath(string path, ResourceType type)
        {
            string file = Path.HasExtension(path) ? path : path + GetExtension(type);
            return Path.Combine(Application.streamingAssetsPath, file);
        }

        /// <summary>
        /// Text kinds (SION, JSON, text, zipped text, Prolog); the callback gets null when the file
        /// cannot be read.
        /// </summary>
        public static void Load(string path, ResourceType type, Action<string> callback)
        {
            runner.StartCoroutine(LoadBytes(path, type, bytes =>
            {
                if (bytes == null)
                {
                    callback(null);
                }
                else if (type == ResourceType.TextZip)
                {
                    callback(ZipUtil.ReadZipContentsAsString(bytes));
                }
                else
                {
                    using (var reader = new StreamReader(new MemoryStream(bytes)))
                    {
                        callback(reader.ReadToEnd());
                    }
                }
            }));
        }

        /// <summary>
        /// Binary kinds (PNG); the callback gets null when the file cannot be read.
        /// </summary>
        public static void Load(string path, ResourceType type, Action<byte[]> callback)
        {
            runner.StartCoroutine(LoadBytes(path, type, callback));
        }

        public static void LoadAndParseSION(string path, Action<Hashtable> callback)
        {
            Load(path, ResourceType.SIONFile, (string text) =>
            {
                Hashtable data = null;
                if (text != null)
                {
                    data = SION.Parse(text) as Hashtable;
                    if (data == null)
                    {
                        Logger.Error("Streaming asset is not a SION table: " + path);
                    }
                }
                callback(data);
            });
        }

        private static IEnumerator LoadBytes(string path, ResourceType type, Action<byte[]> callback)
        {
            // the file arrives on the next frame, as from the platform's asynchronous loader
            yield return null;

            string fullpath = GetFullPath(path, type);
            byte[] bytes = null;
            try
            {
                bytes = File.ReadAllBytes(fullpath);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to load streaming asset " + fullpath + ": " + e.Message);
            }
            callback(bytes);
        }
    }
}
