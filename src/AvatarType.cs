/*
 * What a profile picker button shows.
 */
public enum AvatarType
{
	Avatar,
	Castle,
	Character
}
