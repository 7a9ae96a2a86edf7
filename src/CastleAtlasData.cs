/*
 * Describes each castle atlas by name, whether it shows the main and small flag sprites, and where
 * those flags sit, all kept in a fixed table searched by name. TowerDisplay looks up an entry when
 * it switches atlases, then applies that entry's flag visibility and positions.
 */
using UnityEngine;

public class CastleAtlasData
{
	public string atlasName;
	public bool usesMainFlag;
	public bool usesSmallFlag;
	public Vector3 mainFlagPosition;
	public Vector3 smallFlagPosition;

	/// <summary>
	/// Leaves both flag positions at zero, for atlases whose flags sit at the local origin or that
	/// show no flags at all.
	/// </summary>
	public CastleAtlasData(string castleName, bool mainFlag, bool smallFlag)
	{
		atlasName = castleName;
		usesMainFlag = mainFlag;
		usesSmallFlag = smallFlag;
		mainFlagPosition = Vector3.zero;
		smallFlagPosition = Vector3.zero;
	}

	/// <summary>
	/// Only the main flag gets an offset here; the small flag keeps zero.
	/// </summary>
	public CastleAtlasData(string castleName, bool mainFlag, bool smallFlag, Vector3 mainFlagPos)
	{
		atlasName = castleName;
		usesMainFlag = mainFlag;
		usesSmallFlag = smallFlag;
		mainFlagPosition = mainFlagPos;
		smallFlagPosition = Vector3.zero;
	}

	public CastleAtlasData(string castleName, bool mainFlag, bool smallFlag, Vector3 mainFlagPos, Vector3 smallFlagPos)
	{
		atlasName = castleName;
		usesMainFlag = mainFlag;
		usesSmallFlag = smallFlag;
		mainFlagPosition = mainFlagPos;
		smallFlagPosition = smallFlagPos;
	}
}

public static class CastleAtlasDataList
{
	/// <summary>
	/// Positions are local offsets applied to the flag objects. Entries given fewer vectors keep
	/// zero for the rest; for example, Sand shows only the main flag, at (0.5, -56, 0).
	/// </summary>
	private static CastleAtlasData[] castleList = new CastleAtlasData[]
	{
		new CastleAtlasData("Basic", true, true),
		new CastleAtlasData("Goblin", false, false),
		new CastleAtlasData("GoblinBoss", true, true),
		new CastleAtlasData("Dwarf", true, true, new Vector3(-23.5f, -13f, 0f), new Vector3(-53.5f, -109f, 0f)),
		new CastleAtlasData("DwarfBoss", true, true, new Vector3(-21.5f, -11f, 0f), new Vector3(-25.5f, -55f, 0f)),
		new CastleAtlasData("Orc", true, true, new Vector3(6.5f, 7f, 0f), new Vector3(-2.5f, -17f, 0f)),
		new CastleAtlasData("OrcBoss", true, true, new Vector3(-4.5f, 6f, 0f), new Vector3(-6.5f, -17f, 0f)),
		new CastleAtlasData("Sand", true, false, new Vector3(0.5f, -56f, 0f)),
		new CastleAtlasData("SandBoss", false, false),
		new CastleAtlasData("Book", true, true, new Vector3(-3.5f, 1f, 0f), new Vector3(-8.5f, 0f, 0f)),
		new CastleAtlasData("BookBoss", true, false, new Vector3(1.5f, 6f, 0f))
	};

	/// <summary>
	/// Linear, case-sensitive search by exact name. The first match is returned, and an unknown
	/// name returns null.
	/// </summary>
	public static CastleAtlasData GetCastleDataByName(string castleName)
	{
		foreach (CastleAtlasData data in castleList)
		{
			if (data.atlasName == castleName)
			{
				return data;
			}
		}
		return null;
	}
}
