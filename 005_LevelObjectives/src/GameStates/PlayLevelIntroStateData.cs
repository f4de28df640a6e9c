/*
 * Asset-backed settings for the level intro state, with an intro screen time that defaults to
 * three seconds.
 */
using FFStates;
using UnityEngine;

namespace GameStates
{
    [CreateAssetMenu(fileName = "PlayLevelIntroStateData.asset", menuName = "GameStates/PlayLevelIntroStateData")]
    public class PlayLevelIntroStateData : GameStateDataBase
    {
        public float IntroScreenTime = 3.0f;
    }
}
