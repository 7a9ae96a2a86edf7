/*
 * Serializable data for one island: fold state, name, texture id and five selected enemy indices.
 */
using System;
using UnityEngine;

[Serializable]
public class Island {
	public bool isUnfold;
	public string name;
	public string texID;
	public int[] selectedEnemyIdx;
	public Island() {
		this.isUnfold = false;
		this.name = string.Empty;
		this.texID = string.Empty;
	}
	/// <summary>
	/// `selectedEnemyIdx` stays null until this runs. It then holds 0, 1, 2, 3, 4.
	/// </summary>
	public void SetBaseValues() {
		this.selectedEnemyIdx = new int[5];
		for (int i = 0; i < 5; i++) {
			this.selectedEnemyIdx[i] = i;
		}
	}
}
