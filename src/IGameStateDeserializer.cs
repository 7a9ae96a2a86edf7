/*
 * Reads a GameState back from the byte form of one IGameStateSerializer version.
 */
public interface IGameStateDeserializer
{
	GameState Deserialize(byte[] bytes);
}
