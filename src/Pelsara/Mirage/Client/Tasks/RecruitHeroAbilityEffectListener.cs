/*
 * Shows a recruited card for a hero ability: the result's JSON payload becomes a new unit card
 * template built on an existing one, which is registered with the card config manager and given
 * small card visuals. A coroutine then plays the hero's ability animation, pops the card up above
 * the hero's tile, and sends it into the local player's bin or off screen for the opponent,
 * releasing the visuals before onFinished runs. An empty payload finishes at once.
 */
namespace Pelsara.Mirage.Client.Tasks {
    using System.Collections;
    using System.Collections.Generic;
    using Pelsara.Framework.Routines;
    using Pelsara.Mirage.Client.Cards;
    using Pelsara.Mirage.Client.Results;
    using Pelsara.Mirage.Configs.Cards;
    using Pelsara.Mirage.Configs.Players;
    using Pelsara.Mirage.UI.Visualizers;
    using Pelsara.Mirage.UI.Windows.Gameplay;
    using UnityEngine;
    using System;
    using DG.Tweening;
    using Pelsara.Framework.Core.ServiceLocator;

    public class RecruitHeroAbilityEffectListener : GenericEffectListener {

        // service interfaces
        private readonly ServiceReference<ICardConfigManager> cardConfigManager = default;
        private readonly ServiceReference<IGrid> grid = default;
        private readonly ServiceReference<PlayerCardVisualsController> playerCardVisuals = default;

        // this needs to be the same as this ability animation on the hero
        [SerializeField] private float animationToShowTime = 0.5f;
        [SerializeField] private float showCardDuration = 1f;

        // only if player card
        [SerializeField] private float ownCardToDeckTime = 1f;

        // only if not player
        [SerializeField] private float enemyCardToDeckTime = 0.5f;

        [SerializeField] private float deckToFinishTime = 0.2f;

        public override bool ShowTrigger => true;

        public override void OnResultActivated(GenericAbilityEffectResult gameResult, Action onFinished) {

            if (string.IsNullOrEmpty(gameResult.GenericValue)) {
                onFinished();
                return;
            }

            // The payload must be JSON whose keys match TokenTemplateData's field names;
            // JsonUtility leaves any missing key at its field's default.
            RecruitHeroAbilityEffectListener.TokenTemplateData tokenData = JsonUtility.FromJson<RecruitHeroAbilityEffectListener.TokenTemplateData>(gameResult.GenericValue);

            // The original must be a unit card template, since its name, rarity, kingdom, unit
            // types and visuals are copied into the new one.
            UnitCardTemplate originalTemplate = cardConfigManager.Reference.GetCardTemplate(tokenData.originalTemplateId) as UnitCardTemplate;

            // The new template takes the token's own id, mana cost, movement and a single level
            // holding the token strength, and keeps the original id as its last argument.
            UnitCardTemplate newTemplate = new UnitCardTemplate(tokenData.templateId, false, originalTemplate.CardName, 
                originalTemplate.Rarity, originalTemplate.Kingdom, originalTemplate.UnitTypes, tokenData.manaCost, tokenData.movement, 
                new List<CardLevel> { new UnitLevel(null, tokenData.strength) }, originalTemplate.Visuals, tokenData.originalTemplateId);

            cardConfigManager.Reference.AddCardTemplate(newTemplate);

            CardVisuals visuals = visualsService.Reference.GetCardVisuals(newTemplate, CardVisuals.Size.Small);

            Routine.Start(ShowEffect(gameResult, visuals, onFinished));

        }

        private IEnumerator ShowEffect(GenericAbilityEffectResult gameResult, CardVisuals visuals, Action onFinished) {

            // Taken from the source tile's grid coordinates so the card appears over the hero in
            // UI space.
            Vector3 uiPosition = grid.Reference.CoordinatesToUIPosition(gameResult.SourceTile.Coordinates);

            // show animation
            base.TriggerHeroAbilityAnimation(gameResult.SourceTile);

            yield return new WaitForSeconds(animationToShowTime);

            visuals.ShowAt(windowService.Reference.RectTransform, uiPosition, 0.2f, default(Quaternion), false, false, false, CardVisuals.Size.None, 0.5f);

            // Rises 200 UI units above the hero while growing to the big size at 0.8 scale; not
            // awaited, since the fixed wait below covers it.
            visuals.AnimateTo(0.4f, null, uiPosition + (Vector3.up * 200), Vector3.one * 0.8f,
                true, CardVisuals.Size.Big, 1f, Ease.OutBack);

            yield return new WaitForSeconds(showCardDuration);

            // Both exits release the card visuals themselves, so onFinished only runs after the
            // card has left.
            if (gameResult.Player.GetPlayerType() == PlayerType.LocalPlayer) {

                yield return LocalPlayerCardExit(visuals);

            } else {

                yield return RemotePlayerCardExit(visuals);

            }

            onFinished();
        }

        private IEnumerator LocalPlayerCardExit(CardVisuals visuals) {

            playerCardVisuals.Reference.BinController.InsertCard();

            // for some reason, without this the tween will not work on this specific method -- no idea
            yield return new WaitForSeconds(0.01f);

            // WaitForCompletion holds the coroutine until the tween ends, so the bin wait only
            // starts once the card has reached the anchor.
            yield return visuals.AnimateTo(ownCardToDeckTime, playerCardVisuals.Reference.BinController.CardAnchor, null,
                Vector3.one * 0.7f, false, CardVisuals.Size.None, 1f, Ease.OutExpo).WaitForCompletion();

            yield return new WaitForSeconds(deckToFinishTime);

            visualsService.Reference.ReleaseCardVisuals(visuals);
        }

        private IEnumerator RemotePlayerCardExit(CardVisuals visuals) {

            // Flies the card toward the fixed point (-600, 1300) at 0.4 scale and releases it once
            // the tween completes.
            yield return visuals.AnimateTo(enemyCardToDeckTime, null, new Vector3(-600f, 1300f),
                Vector3.one * 0.4f, true, CardVisuals.Size.None, 1f, Ease.InQuad).WaitForCompletion();

            visualsService.Reference.ReleaseCardVisuals(visuals);

        }

        private class TokenTemplateData {

            public string originalTemplateId;

            public string templateId;

            public int manaCost;

            public int strength;

            public int movement;

            public string subType;
        }

    }
}
