using UnityEngine;

/// <summary>
/// CycleController moves and animates the bike only in isPlaying.
/// </summary>
public enum GameStates {
    isPlaying, isStart, isPause, isGameOver
}

/// <summary>
/// Explicit values give each scene name a fixed integer.
/// </summary>
public enum Scenes {
    startScene = 0,
    game = 1 
}
