// Stand-in for the SkywardRay.FileBrowser library (not its code): a console file dialog. It lists
// the folder's entries that the settings and extensions allow, reads the chosen name from standard
// input (an empty line closes it) and hands the full path(s) to onOutput.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SkywardRay.FileBrowser
{
	public class SkywardFileBrowser : MonoBehaviour
	{
		public class BrowserSettings
		{
			public bool RequireFileExtensionInSaveMode, ShowHiddenFiles, RestrictOutputToOneFile, AllowFolderAsOutput, AllowFileAsOutput, KeepBrowserInMemoryWhenClosed;
		}

		public BrowserSettings Settings = new BrowserSettings();

		public void OpenFile(string path, Action<string[]> onOutput, Action onClosed, string[] extensions)
		{
			Browse(path, onOutput, onClosed, extensions, false);
		}

		public void SaveFile(string path, Action<string[]> onOutput, Action onClosed, string[] extensions)
		{
			Browse(path, onOutput, onClosed, extensions, true);
		}

		void Browse(string path, Action<string[]> onOutput, Action onClosed, string[] extensions, bool saving)
		{
			string folder = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
			if (string.IsNullOrEmpty(folder))
				folder = Directory.GetCurrentDirectory();
			Console.WriteLine(folder);
			foreach (string entry in Directory.EnumerateFileSystemEntries(folder).OrderBy(e => e).Where(e => Offered(e, extensions)))
				Console.WriteLine("  " + Path.GetFileName(entry));
			string answer = Console.ReadLine();
			if (!string.IsNullOrEmpty(answer))
			{
				string[] names = Settings.RestrictOutputToOneFile ? new[] { answer } : answer.Split(';');
				onOutput?.Invoke(names.Select(name => Output(Path.Combine(folder, name.Trim()), extensions, saving)).ToArray());
			}
			onClosed?.Invoke();
		}

		bool Offered(string entry, string[] extensions)
		{
			if (!Settings.ShowHiddenFiles && Path.GetFileName(entry).StartsWith("."))
				return false;
			if (Directory.Exists(entry))
				return Settings.AllowFolderAsOutput;
			return Settings.AllowFileAsOutput && extensions.Any(x => entry.EndsWith("." + x, StringComparison.OrdinalIgnoreCase));
		}

		string Output(string file, string[] extensions, bool saving)
		{
			bool extended = extensions.Any(x => file.EndsWith("." + x, StringComparison.OrdinalIgnoreCase));
			return saving && Settings.RequireFileExtensionInSaveMode && !extended ? file + "." + extensions[0] : file;
		}
	}
}
