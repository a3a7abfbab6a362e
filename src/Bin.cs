/*
 * Records whether the cursor is over the bin, through enter and exit callbacks.
 */
using UnityEngine;
using SwissArmyKnife;

public class Bin : Singleton<Bin>
{
    public bool cursorIsOnBin;

    public void OnEnter()
    {
        cursorIsOnBin = true;
    }

    public void OnExit()
    {
        cursorIsOnBin = false;
    }
}
