/*
 * Persists all of SaveMap as one text file under Application.persistentDataPath, either plain or
 * DES-encrypted and Base64-encoded into a separate file. Start must run first, because it builds
 * both paths and the key bytes used by Encrypt and Decrypt. Save stamps the chosen slot with the
 * current ticks, serializes SaveMap and writes it. Load prefers the encrypted file when present,
 * strips one trailing line break, deserializes into SaveMap, then notifies the splash camera and
 * TextManager.
 */
using UnityEngine;

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using UnityEngine.SceneManagement;

using LanleLia.Online.User;

using LanleLia.Text;
using LanleLia.Utility;

namespace LanleLia.Save
{
	public class SaveManager : MonoBehaviour
	{
		private enum SaveManagerStatus
		{
			None = 0x0,
			Saving = 0x1,
			Loading = 0x2,
			Deleting = 0x3
		}
		
		private SaveManagerStatus save_status;
		public string messageString;
		public int saveMode;
		private TextManager textManager;
		public bool saveBusy;
		public int slotChoosed;
		private UserManager userManager;
		
		static string fileName = "";
		private static String secureFileName = "";
		static bool wasEncrypted = false;
		private static bool securityModeEnabled = false;
		private static byte[] bytes;
		
		protected void Start()
		{
			save_status = SaveManager.SaveManagerStatus.None;
			userManager = gameObject.GetComponent<UserManager>();
			textManager = TextManager.GetInstance();
			fileName = Application.persistentDataPath + "/PlayerPrefs.txt";
			secureFileName = Application.persistentDataPath + "/AdvancedPlayerPrefs.txt";
			// Key and IV are the same eight ASCII bytes, a fixed prefix plus the first four
			// characters of the device identifier, which ties encrypted saves to the device.
			// Substring throws if the identifier is shorter than four characters.
			bytes = Encoding.ASCII.GetBytes("iw3q" + SystemInfo.deviceUniqueIdentifier.Substring(0, 4));
		}
		
		public void Save()
		{
			save_status = SaveManager.SaveManagerStatus.Saving;
			
			DateTime local = DateTime.Now;
			long local_date = local.Ticks;
			// The timestamp goes into SaveMap before serialization so it is part of this same
			// save; slot 2, for example, writes "Slot2_Ticks".
			SaveMap.SetLong("Slot" + slotChoosed + "_Ticks", local_date);
			
			GameData gameData = new GameData();
			gameData.gameData = SaveMap.Serialize();
			string data = ((!securityModeEnabled) ? gameData.gameData : Encrypt(gameData.gameData));
			
			StreamWriter streamWriter = null;
			
			streamWriter = File.CreateText(((!SaveManager.securityModeEnabled) ? SaveManager.fileName : SaveManager.secureFileName));
			if (streamWriter == null)
			{
				OnScreenLog.Add("PlayerPrefs::Flush() opening file for writing failed: " + SaveManager.fileName);
				return;
			}
			streamWriter.Write(data);
			streamWriter.Close();
			// A plain save replaces an encrypted one, which Load would otherwise read first.
			if (!SaveManager.securityModeEnabled)
				File.Delete(SaveManager.secureFileName);
			
			save_status = SaveManager.SaveManagerStatus.None;
		}
		
		public void Load()
		{
			save_status = SaveManager.SaveManagerStatus.Loading;
			
			StreamReader reader = null;
			if (File.Exists(SaveManager.secureFileName))
			{
				reader = new StreamReader(SaveManager.secureFileName);
				
				// Set before decryption is tried, so it stays true even if decryption throws.
				SaveManager.wasEncrypted = true;
				try
				{
					SaveMap.serializedInput = Decrypt(reader.ReadToEnd());
				}
				catch
				{
					// On failure the reader is closed and the status reset before rethrowing, so
					// nothing after this in Load runs.
					reader.Close();
					save_status = SaveManager.SaveManagerStatus.None;
					throw;
				}
			}
			else
			{
				
				if (File.Exists(SaveManager.fileName))
				{
					reader = new StreamReader(SaveManager.fileName);
					SaveMap.serializedInput = reader.ReadToEnd();
				}
			}
			
			if (!string.IsNullOrEmpty(SaveMap.serializedInput))
			{
				//Refix LF and CRLF
				if (SaveMap.serializedInput.Length > 0 && SaveMap.serializedInput[SaveMap.serializedInput.Length - 1] == '\n')
				{
					// Example: "a=1\r\n" loses "\n" and then "\r", leaving "a=1"; only one line
					// ending is stripped, and a lone trailing "\r" is kept.
					SaveMap.serializedInput = SaveMap.serializedInput.Substring(0, SaveMap.serializedInput.Length - 1);
					if (SaveMap.serializedInput.Length > 0 && SaveMap.serializedInput[SaveMap.serializedInput.Length - 1] == '\r')
					{
						SaveMap.serializedInput = SaveMap.serializedInput.Substring(0, SaveMap.serializedInput.Length - 1);
					}
				}
				
				SaveMap.Deserialize();
			}
			
			if (reader != null)
				reader.Close();
			saveMode = 2;
			// Only in the scene named SPLASH is the "Main Camera" object told to run
			// LoadingResults, and Find must locate it there.
			if (SceneManager.GetActiveScene().name.Equals("SPLASH"))
				GameObject.Find("Main Camera").SendMessage("LoadingResults");
			save_status = SaveManager.SaveManagerStatus.None;
			
			textManager.FindLanguage();
		}
		
		public void Delete()
		{
			save_status = SaveManager.SaveManagerStatus.Deleting;
		}
		
		public static void EnableEncryption(bool enabled)
		{
			SaveManager.securityModeEnabled = enabled;
		}
		
		private static string Encrypt(string originalString)
		{
			// Null or empty input returns "" without using DES. FlushFinalBlock writes the padded
			// last block, and only the first memoryStream.Length bytes are encoded, since
			// GetBuffer can include spare capacity.
			if (String.IsNullOrEmpty(originalString))
			    return "";
			DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoProvider.CreateEncryptor(SaveManager.bytes, SaveManager.bytes), CryptoStreamMode.Write);
			StreamWriter writer = new StreamWriter(cryptoStream);
			writer.Write(originalString);
			writer.Flush();
			cryptoStream.FlushFinalBlock();
			writer.Flush();
			return Convert.ToBase64String(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
		}
		
		private static string Decrypt(string cryptedString)
		{
			// Reverses Encrypt with the same key bytes; malformed Base64 or a wrong key can throw,
			// which Load rethrows.
			if (String.IsNullOrEmpty(cryptedString))
			    return "";
			DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
			
			MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(cryptedString));
			CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoProvider.CreateDecryptor(SaveManager.bytes, SaveManager.bytes), CryptoStreamMode.Read);
			return new StreamReader(cryptoStream).ReadToEnd();
		}
	}
}
