/*
 * Reads, writes and checks for text files, joining each relative path onto the streaming assets
 * text folder before calling the matching File method.
 */
using System.IO;
using UnityEngine;

namespace ValroNex
{
	public class ValroNexFile
	{
		public static void WriteAllText(string path, string contents)
		{
			// For example, "a.txt" resolves to streamingAssetsPath + "/text/a.txt"; an existing
			// file there is overwritten.
			File.WriteAllText(Application.streamingAssetsPath + "/text/" + path, contents);
		}
		public static string ReadAllText(string path)
		{
			// Read entire text file content in one string
			return File.ReadAllText(Application.streamingAssetsPath + "/text/" + path);
		}
		public static bool Exists(string path)
		{
			return File.Exists(Application.streamingAssetsPath + "/text/" + path);
		}

	}
}
