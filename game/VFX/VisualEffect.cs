using UnityEngine;

namespace VFX
{
    /// <summary>
    /// One spawned effect: VisualEffectManager gives it a unique Uid and the resource id it was
    /// spawned from, so it can be removed by either.
    /// </summary>
    public class VisualEffect : MonoBehaviour
    {
        public int Uid { get; private set; }

        public string ResId { get; private set; }

        public void Init(int uid, string resId, Color color)
        {
            Uid = uid;
            ResId = resId;

            // The tint goes to the effect's sprite, when it has one.
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.color = color;
            }
        }
    }
}
