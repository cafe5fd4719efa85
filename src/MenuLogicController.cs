/*
 * Stores the chosen level number statically, then loads the Level scene.
 */
using UnityEngine;


public class MenuLogicController : LogicController {

    public void LoadLevel(int levelNumber)
    {
        Level.currentLevelNumber = levelNumber;
        Application.LoadLevel("Level");
    }
}
