/*
 * Holds one string and converts it to and from bytes in BinaryWriter's length-prefixed string
 * format, so ReadFromBuffer reads back exactly what WriteToBuffer wrote.
 */
using System.IO;

namespace LanleLia.Save
{
	internal class GameData
	{
		public string gameData = null;
		
		public GameData() {
		}
		
		public byte[] WriteToBuffer()
		{
			MemoryStream stream = new MemoryStream(16);
			BinaryWriter binary_writer = new BinaryWriter(stream);
			// BinaryWriter.Write rejects a null string, so gameData must be set before this call.
			binary_writer.Write(gameData);
			binary_writer.Close();
			return stream.GetBuffer();
		}
		
		public void ReadFromBuffer(byte[] buffer)
		{
			BinaryReader binary_reader = new BinaryReader(new MemoryStream(buffer));
			gameData = binary_reader.ReadString();
			binary_reader.Close();
		}
	}
}
