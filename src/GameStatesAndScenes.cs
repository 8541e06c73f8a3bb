using UnityEngine;

/// <summary>
/// CycleController moves and animates the bike only in isPlaying.
/// </summary>
public enum GameStates {
    isPlaying, isStart, isPause, isGameOver
}

/// <summary>
/// Each value is the scene's index in the build order, which GameManager loads by.
/// </summary>
public enum Scenes {
    startScene = 0,
    game = 1 
}
