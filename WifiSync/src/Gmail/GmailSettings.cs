/*
 * Reads GmailSync.json from the given directory and exposes its clientId. If the file is missing,
 * unreadable, malformed or lacks clientId, it writes a new file with version 1 and a fresh GUID.
 */
using System;
using System.IO;
using System.Text;
using Codeplex.Data;

namespace WifiSync.Gmail
{
	public class GmailSettings
	{
		public GmailSettings(string settingsDir) {
			// The path is built with a literal backslash separator, so settingsDir should not end
			// in one.
			string path = settingsDir + "\\GmailSync.json";
			try {
				string text = File.ReadAllText(path, Encoding.UTF8);
				dynamic obj = DynamicJson.Parse(text);
				if (obj.clientId != null) {
					ClientId = obj.clientId;
				} else {
					throw new InvalidDataException("clientId");
				}
			} catch (Exception) {
				dynamic obj = DynamicJson.Parse("{\"version\" : 1}");
				ClientId = Guid.NewGuid().ToString();
				obj.clientId = ClientId;
				string text = obj.ToString();
				File.WriteAllText(path, text, Encoding.UTF8);
			}
		}

		public string ClientId { get; private set; }
	}
}
