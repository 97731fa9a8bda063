/*
 * Shows a floating text label above a unit that rises, holds, fades and then hides itself. Awake
 * caches the label's resting local position and hides the label. Each ShowPopupText call moves the
 * popup to the unit, styles the label by unit type, resets its position and starts a tween
 * sequence whose completion hides the label again.
 */
using Pelsara.Mirage.Graphics;
using TMPro;
using UnityEngine;
using DG.Tweening;

namespace Pelsara.Mirage.Client.Tasks
{
    public class StatusPopup : MonoBehaviour
    {
        [SerializeField] TextMesh label;

        Vector3 startPosition;
        [SerializeField] float popHeight;
        [SerializeField] float popTimeInSeconds;
        [SerializeField] float popStayTimeInSeconds;

        Color startColor;
        [SerializeField] float fadeTimeInSeconds;

        [SerializeField] float instigatorCharacterSize;
        [SerializeField] Color instigatorColor;
        [SerializeField] float affectedCharacterSize;
        [SerializeField] Color affectedColor;
        public enum UnitType
        {
            INSTIGATOR,
            AFFECTED
        };
        [HideInInspector] public UnitType unitType;

        UnitVisuals unitVisuals;

        void Awake()
        {
            unitVisuals = GetComponent<UnitVisuals>();
            startPosition = label.transform.localPosition;
            label.gameObject.SetActive(false);
            startColor = label.color;
        }

        /// <summary>
        /// The label is put back at the cached start position on each call, so a new popup starts
        /// from the resting spot even after an earlier one rose.
        /// </summary>
        public void ShowPopupText(string text, UnitType unitType = UnitType.INSTIGATOR)
        {
            transform.position = unitVisuals.WorldPosition;

            switch (unitType)
            {
                case UnitType.INSTIGATOR:
                    label.characterSize = instigatorCharacterSize;
                    label.color = instigatorColor;
                    break;
                case UnitType.AFFECTED:
                    label.characterSize = affectedCharacterSize;
                    label.color = affectedColor;
                    break;
            }
            label.gameObject.SetActive(true);
            label.transform.localPosition = startPosition;
            label.text = text;
            Animate();
        }

        void Animate()
        {
            Sequence animationSequence = DOTween.Sequence();

            // The total run time is popTimeInSeconds plus popStayTimeInSeconds plus
            // fadeTimeInSeconds; for example 0.3 + 1 + 0.5 gives 1.8 s before the label is hidden.
            animationSequence.Append(label.transform.DOLocalMoveY(startPosition.y + popHeight, popTimeInSeconds));
            animationSequence.AppendInterval(popStayTimeInSeconds);
            // The fade target keeps the colour just set for the unit type and only drops alpha to
            // 0; that colour is assigned again from the fields on the next call, so the next popup
            // does not start faded.
            animationSequence.Append(
                DOTween.To(() => label.color, x => label.color = x, new Color(label.color.r, label.color.g, label.color.b, 0), fadeTimeInSeconds));

            animationSequence.OnComplete(() => {
                HidePopupText();
            });

            animationSequence.Play();
        }

        void HidePopupText()
        {
            label.gameObject.SetActive(false);
        }
    }
}
