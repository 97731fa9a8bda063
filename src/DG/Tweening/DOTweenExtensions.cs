/*
 * DOTween helpers: a tween that animates a TextMeshProUGUI's alpha to a target value, and an
 * enumerator that a coroutine can use to wait for a tween to finish.
 */
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;

namespace DG.Tweening
{
  public static class DOTweenExtensions
  {
    public static Tweener DOAlpha(this TextMeshProUGUI text, float alpha, float duration = 0.5f)
    {
      return DOTween.To(() => text.alpha,
                        x => text.alpha = x,
                        alpha,
                        duration);
    }

    /// <summary>
    /// Yields null once per frame while the tween is active and not complete. A null, killed or
    /// completed tween ends the loop at once.
    /// </summary>
    public static IEnumerator WaitForCompletionEnumerator(this Tween tween)
    {
      while (tween != null && tween.IsActive() && !tween.IsComplete())
      {
        yield return null;
      }
    }
  }

}
