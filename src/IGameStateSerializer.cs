/*
 * Writes a GameState to the versioned byte form sent to the game server and cached on disk.
 */
public interface IGameStateSerializer
{
	byte[] Serialize(GameState gameState);
}
