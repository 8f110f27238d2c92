/*
 * Editor-created asset describing a collectable: its kind, value and color, a linked ability or
 * secret-text word, the jump played on collect, and its sound.
 */
using UnityEngine;

namespace Evdarel
{
    [CreateAssetMenu(fileName = "GameModel_", menuName = "Model/Level/Collectable Model", order = 1)]
    public class CollectableModel : BaseModel
    {
        #region FIELDS

        public enum CollectableTypeEnum
        {
            DEFAULT,
            ABILITY,
            SECRET_INFO
        }
        public CollectableTypeEnum CollectableType;

        public int CollectableValue = 1;
        public Color CollectableColor = Color.blue;
        public AbilityModel AbilityToCollect;
        public SecretTextModel SecreteText;
        /// <summary>
        /// Index into SecreteText.SecretWords that picks which word this collectable carries.
        /// </summary>
        public int SecreteTextPosition;

        public float CollectJumpDuration = 0.5f;
        public float CollectJumpHeight = 0.5f;
        public AnimationCurve CollectJumpEasing;

        public AudioClip AudioFXOnCollect;

        /// <summary>
        /// Reads the chosen word. It needs SecreteText to be set and SecreteTextPosition to lie
        /// inside SecretWords, or the access throws.
        /// </summary>
        public string SecreteTextSnippet { get { return SecreteText.SecretWords[SecreteTextPosition]; } }

        #endregion
    }
}
