/*
 * Phase of a spinning reel's motion.
 */
public enum spinStateEnum
{
	IDLEING,
	SPEEDUP,
	LASTSPIN,
	SLOWDOWN,
	BOUNCE
}
