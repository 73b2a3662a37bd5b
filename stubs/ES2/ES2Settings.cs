// Stand-in for Easy Save 2 (ES2): settings naming the file (or memory buffer) a writer/reader works on.
using System.IO;
using UnityEngine;

public class ES2Settings
{
	public enum SaveLocation { File, Memory }

	public string identifier;
	public SaveLocation saveLocation = SaveLocation.File;

	public ES2Settings(string identifier)
	{
		this.identifier = identifier;
	}

	// Relative identifiers live under the persistent data folder, as the game's own file paths do.
	public string filePath
	{
		get { return Path.IsPathRooted(identifier) ? identifier : Path.Combine(Application.persistentDataPath, identifier); }
	}
}
