/*
 * Stores serialized GameState bytes as files under persistentDataPath/CachedGames, one file per
 * game Uuid plus one reserved "LOCAL" file for the local game. The static constructor creates the
 * folder before any read or write. Public methods pick a serializer, or a deserializer based on
 * the version bytes, and pass raw bytes through private Write, Read and Delete helpers keyed by
 * name. Reads return null when the file is missing or the version is not recognized.
 */
using System.IO;
using UnityEngine;

// Note that this is not actually a cache, it's just native collection
public static class GameStateCache {

	private const string LOCAL_UUID = "LOCAL";

	static GameStateCache()
	{
		if(!Directory.Exists(GetDirectoryPath()))
		{
			Directory.CreateDirectory(GetDirectoryPath());
		}
	}

	public static void Write(BSGame game, GameState gameState)
	{
		// The same serializer choice and write path as WriteLocal, but keyed by the game's Uuid.
		IGameStateSerializer serializer = GameStateSerializer.GetSerializer(gameState);
		byte[] bytes = serializer.Serialize(gameState);

		Write(game.Uuid, bytes);
	}

	public static void Delete(BSGame game)
	{
		Delete(game.Uuid);
	}

	public static GameState Read(BSGame game)
	{
		byte[] bytes = Read(game.Uuid);
		if(bytes == null) {
			return null;
		}

		IGameStateDeserializer deserializer = GameStateDeserializer.GetDeserializer(bytes);
		return deserializer.Deserialize(bytes);
	}

	
	//Writes the game state to the LOCAL file

	public static void WriteLocal(GameState gameState)
	{
		IGameStateSerializer serializer = GameStateSerializer.GetSerializer(gameState);
		byte[] bytes = serializer.Serialize(gameState);

		Write(LOCAL_UUID, bytes);
	}

	public static void DeleteLocal()
	{
		Delete(LOCAL_UUID);
	}

	// Will return null on failure.
	public static GameState ReadLocal()
	{
		byte[] bytes = Read(LOCAL_UUID);
		if(bytes == null) {
			return null;
		}

		IGameStateDeserializer deserializer = GameStateDeserializer.GetDeserializer(bytes);
		return deserializer.Deserialize(bytes);
	}

	private static string GetDirectoryPath()
	{
		return Application.persistentDataPath  + "/CachedGames";
	}

	private static string GetFilePath(string gameUuid)
	{
		return Application.persistentDataPath  + "/CachedGames/" + gameUuid;
	}

	private static void Write(string gameUuid, byte[] bytes) {
		string filePath = GetFilePath(gameUuid);
		// FileMode.Create replaces any existing file, so every write stores a full snapshot.
		using(FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write)) {
			stream.Write(bytes, 0, bytes.Length);
		}
	}

	private static void Delete(string gameUuid) {
		string filePath = GetFilePath(gameUuid);
		// Deleting a missing file does nothing.
		if(!File.Exists(filePath)) {
			return;
		}
		File.Delete(filePath);
	}

	// Will return null if not found or failure.
	private static byte[] Read(string gameUuid) {
		string filePath = GetFilePath(gameUuid);
		if(!File.Exists(filePath)) {
			return null;
		}
		
		byte[] buffer = null;
		using(FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read)) {
			// The buffer is sized to the file length, and reading loops until Read returns 0,
			// since one call may return fewer bytes.
			int totalSize = (int) stream.Length;
			int totalRead = 0;
			int bytesRead = 0;
			
			buffer = new byte[totalSize];
			do {
				bytesRead = stream.Read(buffer, totalRead, totalSize - totalRead);
				totalRead += bytesRead;
			} while (bytesRead != 0); // until we are at the end of the stream
		}

		return buffer;
	}

}
