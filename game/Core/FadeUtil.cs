using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
    /// <summary>
    /// Coroutines that fade a UI object's images and texts in or out (run them with
    /// AsyncUtil.Execute). A fade stops quietly when the object is destroyed on the way.
    /// </summary>
    public static class FadeUtil
    {
        /// <summary>
        /// Shows the object and brings its graphics to `alpha` over `time` seconds, from
        /// transparent when it was hidden. With `delay` false the change is immediate.
        /// </summary>
        public static IEnumerator FadeIn(GameObject target, float time = 0.2f, float alpha = 1f, bool delay = true)
        {
            if (target == null)
            {
                yield break;
            }

            Graphic[] graphics = target.GetComponentsInChildren<Graphic>(true);
            if (!target.activeSelf)
            {
                SetAlpha(graphics, 0f);
                target.SetActive(true);
            }

            yield return Fade(target, graphics, alpha, delay ? time : 0f);
        }

        /// <summary>
        /// Brings the object's graphics to transparent over `time` seconds, then hides the object
        /// and gives the graphics back their alpha, so a later FadeIn or SetActive shows them.
        /// With `delay` false the change is immediate.
        /// </summary>
        public static IEnumerator FadeOut(GameObject target, float time = 0.2f, bool delay = true)
        {
            if (target == null || !target.activeSelf)
            {
                yield break;
            }

            Graphic[] graphics = target.GetComponentsInChildren<Graphic>(true);
            float[] alphas = new float[graphics.Length];
            for (int i = 0; i < graphics.Length; i++)
            {
                alphas[i] = graphics[i].color.a;
            }

            yield return Fade(target, graphics, 0f, delay ? time : 0f);

            if (target == null)
            {
                yield break;
            }

            target.SetActive(false);
            for (int i = 0; i < graphics.Length; i++)
            {
                if (graphics[i] != null)
                {
                    graphics[i].color = graphics[i].color.SetAlpha(alphas[i]);
                }
            }
        }

        private static IEnumerator Fade(GameObject target, Graphic[] graphics, float alpha, float time)
        {
            float[] from = new float[graphics.Length];
            for (int i = 0; i < graphics.Length; i++)
            {
                from[i] = graphics[i].color.a;
            }

            float elapsed = 0f;
            while (elapsed < time)
            {
                yield return null;
                if (target == null)
                {
                    yield break;
                }

                elapsed += Time.deltaTime;
                float progress = Mathf.Clamp01(elapsed / time);
                for (int i = 0; i < graphics.Length; i++)
                {
                    if (graphics[i] != null)
                    {
                        graphics[i].color = graphics[i].color.SetAlpha(Mathf.Lerp(from[i], alpha, progress));
                    }
                }
            }

            SetAlpha(graphics, alpha);
        }

        private static void SetAlpha(Graphic[] graphics, float alpha)
        {
            foreach (Graphic graphic in graphics)
            {
                if (graphic != null)
                {
                    graphic.color = graphic.color.SetAlpha(alpha);
                }
            }
        }
    }
}
