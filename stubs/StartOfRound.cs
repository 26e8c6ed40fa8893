// Stand-in for the game's round class: Unity calls its Start when a round begins, and the plug-in
// patches that call. The game's own round logic is not rebuilt.
using UnityEngine;

public class StartOfRound : MonoBehaviour
{
    public int randomMapSeed;

    private void Start()
    {
    }
}
