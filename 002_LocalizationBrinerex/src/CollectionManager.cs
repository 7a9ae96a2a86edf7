using UnityEngine;
using PlayerPrefs = PlayerPrefsWrapper.Inst;


public class CollectionManager : MonoBehaviour
{
}
