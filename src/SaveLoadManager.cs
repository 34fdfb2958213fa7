/*
 * Saves and loads one GameInfo as XML in numbered slot files, and checks which slots exist. Each
 * path is Application.dataPath followed directly by the prefix, slot number and ".dat", with no
 * separator added.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class SaveLoadManager {
	
	private const string DataFolder = "TOHOPOLY_Sys";
	private const string SaveDataPreFix = "TohoSave";
	private const string SysDataPreFix = "TohoCfg";
	private const string SaveDataPostFix = ".dat";
	
	private const byte MaxSaveSlot = 5;
	
	public GameInfo gameInfo;
	
	public SaveLoadManager() {
	}

	/// <summary>
	/// Throws if the slot file is missing. The stream is closed even when deserialising fails.
	/// </summary>
	public void LoadData(int n) {
		string filename = Application.dataPath + SaveDataPreFix + n + SaveDataPostFix;
		XmlSerializer serializer = new XmlSerializer(typeof(GameInfo));
		FileStream   l_FileStream = new FileStream(filename, FileMode.Open);
		try {
			XmlReaderSettings l_Settings = new XmlReaderSettings();
			l_Settings.XmlResolver = null;
			XmlReader l_Reader = XmlReader.Create(l_FileStream, l_Settings);
			gameInfo = (GameInfo)serializer.Deserialize(l_Reader);
		} finally {
			l_FileStream.Close();
		}
	}

	public void SaveData(int n) {
		string filename = Application.dataPath + SaveDataPreFix + n + SaveDataPostFix;

		XmlSerializer serializer = new XmlSerializer(typeof(GameInfo));
		// FileMode.Create overwrites an existing slot.
		FileStream   l_FileStream=new FileStream(filename, FileMode.Create);
		try {
			serializer.Serialize(l_FileStream,gameInfo);
		} finally {
			l_FileStream.Close();
		}
	}
	
	public bool isExistsSaveData(int n) {
		int iRet = 0;
		
		// A negative n checks slots 0 to MaxSaveSlot - 1 and returns true if any of them exists.
		// Any other n checks only that slot, with no upper bound.
		if (n < 0) {
			for (int i = 0; i < MaxSaveSlot; i++) {
				string filename = Application.dataPath + SaveDataPreFix + i + SaveDataPostFix;
				FileInfo fInfo = new FileInfo(filename);
				if (fInfo.Exists == true) {
					iRet ++;
				}
			}
		}
		else {
			string filename = Application.dataPath + SaveDataPreFix + n + SaveDataPostFix;
			FileInfo fInfo = new FileInfo(filename);
			if (fInfo.Exists == true) {
				iRet ++;
			}
		}
		
		if (iRet == 0) {
			return false;
		}
		return true;
	}
	
	public bool isExistsSaveData() {
		return isExistsSaveData(-1);
	}
}
