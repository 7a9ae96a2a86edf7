/*
 * Four MonoBehaviour list item components declared together, none with members.
 */
using UnityEngine;

public class AchievementListItem : MonoBehaviour
{
	
}

public class CollectionListItem : MonoBehaviour
{

}

public class FBLeaderboardListItem : MonoBehaviour
{

}

public class StoreListItem : MonoBehaviour
{
    
}
