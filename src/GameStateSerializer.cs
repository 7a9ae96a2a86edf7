using UnityEngine;
using System.IO;

public static class GameStateSerializer {
	public static IGameStateSerializer GetSerializer(GameState gameState) { // returns the serializer for the current GameStore version
		return new GameStateSerializerV1();
	}
}

public class GameStateSerializerV1 : IGameStateSerializer {

	private readonly byte[] VERSION = { 1, 1 }; // MAJOR, MINOR

	public byte[] Serialize(GameState gameState) {
		using(MemoryStream stream = new MemoryStream()) {
			using(BinaryWriter writer = new BinaryWriter(stream)) {
				WriteGameState(gameState, writer);
				long length = stream.Position; // get length of binary string
				stream.Seek(0, SeekOrigin.Begin); // seek to the beginning of the stream, so we can read it to the buffer
            
				byte[] buffer = new byte[length];
				stream.Read(buffer, 0, (int) length);
				return buffer;
			}
		}
	}

	private void WriteGameState(GameState gameState, BinaryWriter writer) {
		writer.Write(VERSION, 0, VERSION.Length);

		// Padding for next round
		writer.Write((short) gameState.GetCurrentRound());

		writer.Write((short) gameState.GetGameOver());

		if(gameState.GetByteData() != null) {
			writer.Write(gameState.GetByteData());
		} else {
			Debug.LogError("No BYTES serialized from game state");
		}
	}
}
