using System.Collections.Generic;

public class FBTombstoneTracker
{
    List<FBScore> scoreList;

    long previousScore;

    public FBTombstoneTracker(List<FBScore> scoreList)
    {
        this.scoreList = new List<FBScore>(scoreList);

        previousScore = 0;
    }

    public bool CheckTombstone(long score, out string name)
    {
        FBScore tombstone = null;

        // scoreList
        for (int scoreListIndex = 0; scoreListIndex < scoreList.Count; scoreListIndex++) // iterate each of the scores in the list that is sorted from highest score to lowest score
        {
            FBScore currentFBScore = scoreList[scoreListIndex];

            if (currentFBScore.score == null)
            {
                continue;
            }

            long currentScore = currentFBScore.score.Value; // callocamos el value del score actual en la variable currentScore

            if (previousScore < currentScore && currentScore <= score)
            {
                // found a tombstone
                tombstone = currentFBScore;
                break; // break out of the loop because the values are sorted from highest to lowest
            }
            else if (score > currentScore)
            {
                break;
            }
        }

        previousScore = score;

        if (tombstone != null)
        {
            name = tombstone.player.name;
            return true;
        }
        else
        {
            name = null;
            return false;
        }
    }
}
