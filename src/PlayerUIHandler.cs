/*
 * Component with empty Start and Update, so attaching it to an object adds no behaviour of its
 * own.
 */
using UnityEngine;
using System.Collections.Generic;   //needed if u want to use < List>

public class PlayerUIHandler : MonoBehaviour
{
    #region Unused Functions

    // Use this for initialization
    private void Start()
    {
    }

    #endregion Unused Functions

    #region Update/Animation

    // Update is called once per frame
    private void Update()
    {
    }

    #endregion Update/Animation
}
