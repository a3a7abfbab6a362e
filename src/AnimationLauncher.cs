/*
 * Picks a starting scene from the first command-line argument and loads it when the object awakes.
 * It quits instead when that argument is missing or is not an integer.
 */
using UnityEngine;
using System;

/// <summary>
/// Use parameters in console for autoloading animation
/// 0 == Code
/// 1 == Commands
/// 2 == Ecluses
/// Example :
/// UnityAnimStory.exe 0
/// </summary>
public class AnimationLauncher : MonoBehaviour {

    public static string LevelToLoad = "MenuConstruire";

    void Awake()
    {
        //cmd line parameters
        string[] args = System.Environment.GetCommandLineArgs();
        // args[0] is the executable path, so fewer than two entries means no parameter was given.
        if (args.Length < 2)
        {
            Debug.LogError("Incorrect parameter");
            Application.Quit();
            return;
        }
        int currentParameter;
        if(Int32.TryParse(args[1], out currentParameter))
        {
            switch (currentParameter)
            {
                case 0:
                    LevelToLoad = "MenuConstruire";
                    break;
                case 1:
                    LevelToLoad = "MenuCommandes";
                    break;
                case 2:
                    LevelToLoad = "MenuEcluses3";
                    break;
                // Any other integer, for example 7, falls back to the same scene as 0 rather than
                // quitting.
                default:
                    LevelToLoad = "MenuConstruire";
                    break;
            }
            Application.LoadLevel(LevelToLoad);
        }
        else
        {
            Debug.LogError("Incorrect parameter");
            Application.Quit();
        }
    }
}
