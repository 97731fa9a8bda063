/*
 * Serializable wrapper around a JSON TextAsset that converts implicitly to a DeckTemplate. Each
 * conversion parses the asset's text again into a cached instance and yields null when parsing
 * reports failure.
 */
using System;
using UnityEngine;
using Pelsara.Framework.External;

namespace Pelsara.Mirage.Configs.Decks
{
    [Serializable]
    public class DeckTemplateReference
    {
        [SerializeField]
        private TextAsset asset;
        DeckTemplate deckTemplateInstance;

        DeckTemplate deckTemplate
        {
            get
            {
                if (!JsonWrapperExt.FromJson<DeckTemplate>(asset.text, ref deckTemplateInstance))
                {
                    return null;
                }
                return deckTemplateInstance;
            }
        }

        public static implicit operator DeckTemplate(DeckTemplateReference reference)
        {
            return reference.deckTemplate;
        }
    }
}
