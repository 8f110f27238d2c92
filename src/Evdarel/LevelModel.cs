/*
 * ScriptableObject asset, created from the Model/Level menu, that describes one level: its Unity
 * scene, display name, level and outro music, the abilities it offers, its loading-screen text and
 * its secret texts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    [CreateAssetMenu(fileName = "GameModel_", menuName = "Model/Level/Level Model", order = 1)]
    public class LevelModel : BaseModel
    {
        [Header("Unity Scene Link")]
        public SceneField UnityScene;

        [Header("Level Select Infos")]
        public string LevelName;

        [Header("Music")]
        public AudioClip LevelMusic;
        public AudioClip OutroMusic;

        [Header("Level Load Infos")]
        public List<AbilityModel> AbilitiesInThisLevel;
        [Multiline] public string LoadingText;

        public List<SecretTextModel> Secrets;
    }
}
