/*
 * Provides the JSON load and save for settings classes, which remember the file they came from.
 */
using System;
using Newtonsoft.Json;
using System.IO;

namespace RennoTra.Models
{
	public abstract class BaseAppSettings
    {
		/// <summary>
		/// Newtonsoft serializes only public members by default, so this protected field is not
		/// written to the JSON.
		/// </summary>
		protected string Path;

		public void ToFile(string path)
		{
			var json = JsonConvert.SerializeObject(this);
			File.WriteAllText(path, json);
		}

		public void Save()
		{
			// Writes back to the path recorded by FromFile, unless Path.IsNone() is true.
			if (!Path.IsNone())
				ToFile(Path);
		}

		public static T FromFile<T>(string path) where T : BaseAppSettings, new()
		{
			// A missing file, or JSON that deserializes to null, gives a fresh new T().
			var config = File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) ?? new T() : new T();
			config.Path = path;
			return config;
		}
	}
}
