/*
 * Asset that keeps a serialized list of audio contexts and plays one picked at random, first
 * stopping the context it last started; Stop halts that context and forgets it, and AddNewContext
 * appends an empty entry, creating the list if needed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Pelsara.Framework.Audio
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "New AudioGroup", menuName = "ScriptableObject/Audio/Audio Group")]
    public class AudioGroup : ScriptableObject
    {
        [SerializeField]
        List<AudioContext> contexts;

        /// <summary>
        /// Kept only at runtime so the next PlayRandom or Stop can silence the previous pick.
        /// </summary>
        AudioContext lastPlayed;

        public void AddNewContext()
        {
            if (contexts == null)
            {
                contexts = new List<AudioContext>();
            }
            contexts.Add(new AudioContext());
        }

        public void PlayRandom(double delay = 0)
        {
            PlayRandom(null, delay);
        }

        public void PlayRandom(GameObject source, double delay = 0)
        {
            if (lastPlayed != null)
            {
                lastPlayed.Stop();
            }
            lastPlayed = GetRandomContext();
            if(lastPlayed != null)
            {
                lastPlayed.Play(source, delay);
            }
        }

        public void Stop()
        {
            if (lastPlayed != null)
            {
                lastPlayed.Stop();
            }
            lastPlayed = null;
        }

        AudioContext GetRandomContext()
        {
            if(contexts.Count == 0)
            {
                return null;
            }
            if(contexts.Count == 1)
            {
                return contexts[0];
            }
            // The integer Random.Range excludes its upper bound, so with three contexts the index
            // is 0, 1 or 2.
            return contexts[Random.Range(0, contexts.Count)];
        }
    }
}
