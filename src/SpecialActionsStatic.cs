/*
 * Applies special card effects that compare the two players' tower, wall and magic. Invoke
 * dispatches on the exact, case-sensitive effect name and does nothing for unknown names. Each
 * effect has a Check method that returns the same condition the effect branches on, so a true
 * result means the effect will take its first branch.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialActionsStatic
{

    private static Dictionary<string, int> asw;

    public static void Invoke(string method, PlayerEntity playingPlayer, PlayerEntity opposingPlayer)
    {
        switch (method)
        {
            case "LightShad":
                LightShad(playingPlayer, opposingPlayer);
                break;
            case "CorrosionCloud":
                CorrosionCloud(playingPlayer, opposingPlayer);
                break;
            case "Unicorn":
                Unicorn(playingPlayer, opposingPlayer);
                break;
            case "MotherLode":
                MotherLode(playingPlayer, opposingPlayer);
                break;
            default:
                break;
        }
    }

    // assumes check functions to be called before

    // if your tower is higher than opponents wall, tower is reduced by 8, otherwise wall and tower are damaged by 8
    public static void LightShad(PlayerEntity playingPlayer, PlayerEntity opposingPlayer)
    {
        // Example: tower 20 against wall 15 takes 8 straight off the opponent's tower; tower 15
        // against wall 15 goes through ApplyDamage(8) instead.
        if (playingPlayer.tower > opposingPlayer.wall)
        {
            opposingPlayer.tower -= 8;
        }
        else
        {
            opposingPlayer.ApplyDamage(8);
        }
    }

    public static bool LightShadCheck(PlayerEntity playingPlayer, PlayerEntity opposingPlayer)
    {
        return playingPlayer.tower > opposingPlayer.wall;
    }

    // if opponent has a wall, damage is 10, otherwise damage is 7
    public static void CorrosionCloud(PlayerEntity playingPlayer, PlayerEntity opposingPlayer)
    {
        // A wall of 0 or less gives 7 damage.
        if (opposingPlayer.wall > 0)
        {
            opposingPlayer.ApplyDamage(10);
        }
        else
        {
            opposingPlayer.ApplyDamage(7);
        }
    }

    public static bool CorrosionCloudCheck(PlayerEntity playingPlayer, PlayerEntity opposingPlayer)
    {
        return opposingPlayer.wall > 0;
    }

    // damage is 8, if user's level of magic is higher damage is 12
    public static void Unicorn(PlayerEntity playingPlayer, PlayerEntity opposingPlayer)
    {
        // Equal magic does not count as higher, so it deals 8.
        if (playingPlayer.magic > opposingPlayer.magic)
        {
            opposingPlayer.ApplyDamage(12);
        }
        else
        {
            opposingPlayer.ApplyDamage(8);
        }
    }

    public static bool UnicornCheck(PlayerEntity playingPlayer, PlayerEntity opposingPlayer)
    {
        return playingPlayer.magic > opposingPlayer.magic;
    }

    // if opponent's level of magic is higher, user's magic rises by 2, else by 1
    public static void MotherLode(PlayerEntity playingPlayer, PlayerEntity opposingPlayer)
    {
        // Equal magic also gives only +1; a strictly lower level is needed for +2.
        if (playingPlayer.magic < opposingPlayer.magic)
        {
            playingPlayer.magic += 2;
        }
        else
        {
            playingPlayer.magic += 1;
        }
    }

    public static bool MotherLodeCheck(PlayerEntity playingPlayer, PlayerEntity opposingPlayer)
    {
        return playingPlayer.magic < opposingPlayer.magic;
    }
}
