/*
 * Serializable enemy definition with a name, texture id, difficulty and starting energy, plus
 * arrays of deck, tower, wall, magic, gem, coin and experience values. The constructor leaves the
 * arrays null. SetBaseValues creates all seven with three entries each. SetupExp and SetupCoins
 * replace only their own array, filling it with 10s.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Enemy
{
    public bool isUnfold;
    
    public string name;
    public string texID;
    public Difficulty difficulty;
    
    public int startingEnergy;     //noob - initial value
    public int energyCostPerDiff; //noob - delta

    public string[] deckName;
    public int[] towerSize;
    public int[] wallSize;
    public int[] magicAmount;
    public int[] gemAmount;
	public int[] coinAmount;
    public int[] expAmount;
    
    public Enemy()
    {
        isUnfold = false;
        name = string.Empty;
        texID = string.Empty;
        difficulty = Difficulty.Easy;
        startingEnergy = 1;
        energyCostPerDiff = 1;
    }

    /// <summary>
    /// Must run before the arrays are read, since the constructor doesn't create them. It
    /// overwrites any existing values.
    /// </summary>
    public void SetBaseValues()
    {
        deckName = new string[3];
        towerSize = new int[3];
        wallSize = new int[3];
        magicAmount = new int[3];
        gemAmount = new int[3];
        coinAmount = new int[3];
        expAmount = new int[3];

        for (int i = 0; i < 3; i++)
        {
            deckName[i] = "default";
            towerSize[i] = 15; 
            wallSize[i] = 10; 
            magicAmount[i] = 3; 
            gemAmount[i] = 10;
            coinAmount[i] = 10;
            expAmount[i] = 20;
        }
    }

    public void SetupExp()
    {
        // Uses 10 experience per entry, whereas SetBaseValues uses 20.
        expAmount = new int[3];
        for (int i = 0; i < 3; i++)
        {
            expAmount[i] = 10;
        }
    }
    
	public void SetupCoins()
    {
        coinAmount = new int[3];
        for (int i = 0; i < 3; i++)
        {
            coinAmount[i] = 10;
        }
    }
}
