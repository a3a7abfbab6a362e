/*
 * Wraps a SkywardFileBrowser as a persistent singleton. Start copies the inspector options onto
 * the browser's settings, and the static Open and Save calls launch it filtered by the configured
 * extensions. Both calls start from a folder stored in PlayerPrefs, falling back to the user's
 * Documents folder when nothing is stored or the folder no longer exists. An optional file name is
 * appended to that folder.
 */
using System;
using System.IO;
using UnityEngine;
using SwissArmyKnife;

using SkywardRay.FileBrowser;

[RequireComponent(typeof(SkywardFileBrowser))]
public class BrowserController : SingletonPersistent<BrowserController>
{
    public bool requireExtension = true;
    public bool showHidden;
    public bool limitToOneFile = true;
    public bool allowFolders;
    public bool allowFiles = true;
	public string[] extensions = new string[] {"jpg"};
    SkywardFileBrowser fileBrowser;

    void Start()
    {
        fileBrowser = GetComponent<SkywardFileBrowser>();
        fileBrowser.Settings.RequireFileExtensionInSaveMode = requireExtension;
        fileBrowser.Settings.ShowHiddenFiles = showHidden;
        fileBrowser.Settings.RestrictOutputToOneFile = limitToOneFile;
        fileBrowser.Settings.AllowFolderAsOutput = allowFolders;
        fileBrowser.Settings.AllowFileAsOutput = allowFiles;
		fileBrowser.Settings.KeepBrowserInMemoryWhenClosed = false;
    }

    /// <summary>
    /// Start must have run first, because fileBrowser is assigned there.
    /// </summary>
    public static void Open(Action<string[]> onOutput = null, Action onClosed = null, string name=null)
    {
        Instance.fileBrowser.OpenFile(GetPath(name), onOutput, onClosed, Instance.extensions);
    }

    public static void Save(Action<string[]> onOutput = null, Action onClosed = null, string name = null)
    {
        Instance.fileBrowser.SaveFile(GetPath(name), onOutput, onClosed, Instance.extensions);
    }

    static string GetPath(string name)
    {
        string defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        string path = PlayerPrefs.GetString("pdf_path", defaultPath);

        // PlayerPrefs isn't enough to guarantee that the directory exists
        if (!Directory.Exists(path))
            path = defaultPath;
        // The name is joined with Path.Combine, so a rooted name replaces the folder entirely.
        if (name != null)
            path = Path.Combine(path, name);
        return path;
    }
}
