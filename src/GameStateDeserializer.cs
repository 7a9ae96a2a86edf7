/*
 * Chooses a deserializer from the first two bytes, major and minor version. Version 1 with minor 1
 * or higher is read as V1; anything else, including input shorter than two bytes, gets a
 * deserializer that logs an error and returns null.
 */
using UnityEngine;
using System.IO;

public static class GameStateDeserializer {
	public static IGameStateDeserializer GetDeserializer(byte[] file) {
		if(file == null || file.Length < 2) {
			return new GameStateDeserializerInvalid();
		}

		byte majorVersion = file[0];
		byte minorVersion = file[1];
		
		if(majorVersion == 1 && minorVersion >= 1) {
			return new GameStateDeserializerV1();
		}
		
		return new GameStateDeserializerInvalid();
	}
}

public class GameStateDeserializerInvalid : IGameStateDeserializer {
	public GameState Deserialize(byte[] bytes) {
		Debug.LogError("Oh fuck, don't recognize the game data version");
		return null;
	}
}

public class GameStateDeserializerV1 : IGameStateDeserializer {

	/// <summary>
	/// The stream starts at offset 0, so the version bytes are read again only to move past them.
	/// </summary>
	public GameState Deserialize(byte[] bytes) {
		using(MemoryStream stream = new MemoryStream(bytes)) {
			using(BinaryReader reader = new BinaryReader(stream)) {
				return ReadGameState(reader);
			}
		}
	}
	
	private GameState ReadGameState(BinaryReader reader) {
		byte majorVersion = reader.ReadByte();
		byte minorVersion = reader.ReadByte();
		
		// Padding for next round
		short currentRound = reader.ReadInt16();
		// The layout is the version bytes, an Int16 round, an Int16 passed to GameState as flags,
		// then the raw state bytes.
		short flags = reader.ReadInt16();
		
		// Reads at most 100000 bytes, and fewer if the stream ends first.
		byte[] stuff = reader.ReadBytes(100000); // get all remaining bytes
		Debug.Log("Deserialized into game state, current round: " + currentRound + ", bytes: " + stuff.Length);
		return new GameState(currentRound, stuff, flags);
	}
}
