/*
 * Shows the local player's mana as a label and a fill image, using the base class's resultQueue,
 * player and player filters. It listens to result-queue events between OnGameInitialized and
 * OnGameTerminated. When another player's turn starts, an inactive overlay appears with a punch;
 * when the local player's turn starts, the overlay is hidden and the fill is refreshed. While
 * pending mana is outstanding, ManaChanged results are ignored. The fill then grows by one unit
 * per IncreaseManaValue call, and each call uses up one unit added by AddPendingMana.
 */
namespace Pelsara.Mirage.UI.Windows.Gameplay
{
    using DG.Tweening;
    using System;
    using Pelsara.Mirage.Client.Results;
    using Pelsara.Mirage.SceneManagement;
    using Pelsara.Mirage.UI.Visualizers;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Pelsara.Framework.Audio;
    using Pelsara.Framework.Core.ServiceLocator;

    public class ManaDisplayController : PlayerDisplayController, IOnGameSceneStart
    {
        [SerializeField]
        private TextMeshProUGUI manaLabel;

        [SerializeField]
        private Image manaActive;

        [SerializeField]
        private Image manaInactive;
                
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private AudioContext manaFillSound;

        private ServiceReference<IAudioService> audioManager;

        /// <summary>
        /// Mana amount the fill is animating toward. It is a float, so dividing it by MaxMana gives
        /// a fraction.
        /// </summary>
        private float displayedManaValue;
        private Tween manaTween;

        /// <summary>
        /// Count of mana gains announced by AddPendingMana but not yet shown by IncreaseManaValue.
        /// </summary>
        private int pendingMana = 0;

        private ManaChanged savedManaResult;

        public void OnGameSceneStart()
        {
            this.displayedManaValue = 0;
            this.pendingMana = 0;
        }

        protected override void OnGameInitialized()
        {
            base.OnGameInitialized();
            this.resultQueue.AddResultListener<ManaChanged>(this.OnManaChanged, this.IsPlayerMe);
            // The TurnStarted results are split three ways: another player's turn, the local
            // player's turn, and any turn.
            this.resultQueue.AddResultListener<TurnStarted>(this.OnTurnEnded, this.IsPlayerNotMe);
            this.resultQueue.AddResultListener<TurnStarted>(this.OnMyTurnStarted, this.IsPlayerMe);
            this.resultQueue.AddResultListener<TurnStarted>(this.OnAnyTurnStarted);

            this.manaLabel.text = this.player.CurrentMana.ToString();
            // The label stays hidden until the first turn starts.
            this.manaLabel.gameObject.SetActive(false);
            // Max(1, ...) keeps a MaxMana of 0 from producing a non-finite fill.
            this.manaActive.fillAmount = (float)this.player.CurrentMana / Mathf.Max(1, this.player.MaxMana);
            this.manaInactive.gameObject.SetActive(true);
        }
                
        protected override void OnGameTerminated()
        {
            base.OnGameTerminated();
            this.resultQueue.RemoveResultListener<ManaChanged>(this.OnManaChanged, this.IsPlayerMe);
            this.resultQueue.RemoveResultListener<TurnStarted>(this.OnTurnEnded, this.IsPlayerNotMe);
            this.resultQueue.RemoveResultListener<TurnStarted>(this.OnMyTurnStarted, this.IsPlayerMe);
            this.resultQueue.RemoveResultListener<TurnStarted>(this.OnAnyTurnStarted);
        }

        private void OnTurnEnded(TurnStarted gameResult)
        {
            this.manaInactive.gameObject.SetActive(true);
            this.manaInactive.transform.DOPunchScale(Vector3.one * 0.3f, 0.4f, 4, 0.3f);
        }

        private void OnMyTurnStarted(TurnStarted gameResult)
        {
            this.manaInactive.gameObject.SetActive(false);
            this.manaActive.transform.parent.DOPunchScale(Vector3.one * 0.3f, 0.4f, 4, 0.3f);
            this.manaActive.fillAmount = (float)this.player.CurrentMana / this.player.MaxMana;
        }

        private void OnAnyTurnStarted(TurnStarted gameResult)
        {
            this.manaLabel.gameObject.SetActive(true);
        }

        private void OnManaChanged(ManaChanged gameResult)
        {
            if(this.pendingMana > 0)
            {
                // Step-by-step gains are in progress, so this result would jump the display ahead
                // of them.
                return;
            }
            
            this.SetCurrentManaValue(gameResult.NewValue);
        }

        public void IncreaseManaValue()
        {
            if (this.manaTween != null)
            {
                // Kill(true) snaps the running fill tween to its end value before the next one
                // starts from there.
                this.manaTween.Kill(true);
                this.manaTween = null;
            }

            // The display steps one unit at a time. With 3 shown out of a maximum of 10, the fill
            // animates to 0.3.
            this.displayedManaValue += 1;

            this.SpendPendingMana();
            this.animator.SetTrigger("ManaGainPop");
            
            // The label shows the player's actual current mana straight away, not the value being
            // displayed.
            this.manaLabel.text = this.player.CurrentMana.ToString();

            this.manaTween = this.manaActive.DOFillAmount(this.displayedManaValue / this.player.MaxMana, 0.6f).SetEase(Ease.InCirc);
        }

        public void SetCurrentManaValue(Int32 newManaValue)
        {
            if (this.manaTween != null)
            {
                this.manaTween.Kill(true);
                this.manaTween = null;
            }

            // Overwrites the displayed value outright. Unlike IncreaseManaValue, it neither
            // touches pendingMana nor triggers the pop animation.
            this.displayedManaValue = newManaValue;

            this.manaLabel.text = this.player.CurrentMana.ToString();

            this.manaTween = this.manaActive.DOFillAmount(this.displayedManaValue / this.player.MaxMana, 0.6f).SetEase(Ease.InCirc);
        }

        public void AddPendingMana()
        {
            this.pendingMana += 1;
        }

        private void SpendPendingMana()
        {
            this.pendingMana -= 1;
        }
    }
}
