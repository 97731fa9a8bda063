/*
 * Animates a pile of reward objects appearing one by one, with an optional growing glow.
 * DisableAllStackObjects empties the pile. AddStackObjects then turns on the next objects in order
 * through a coroutine, and callers wait CalculateAnimationDuration to match its length. nActive is
 * the shared count of objects already used. It rises as soon as AddStackObjects is called, so a
 * later call continues after them. MoveObjects spreads the objects' children sideways in a fan.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class RewardStackGUI : MonoBehaviour
{
    [SerializeField]
    private GameObject[] rewardObjects;
    private int nActive;

    [SerializeField, RangeSlider(0, 10)] private FloatRange duration;
    [SerializeField, RangeSlider(0, 1)] private FloatRange timeBetweenObjects;
    [SerializeField] private GameObject glowObject;
    [SerializeField, RangeSlider(0, 10)] private FloatRange glowSize;

    /// <summary>
    /// These counts set the scale for duration and glow: 5 or fewer maps to the start of each
    /// range, and 50 or more maps to the end.
    /// </summary>
    [SerializeField] private int minRewardedObjects = 5;
    [SerializeField] private int maxRewardedObjects = 50;
    [SerializeField] private bool rotateRandomly = true;

    public void DisableAllStackObjects()
    {
        for (int i = 0; i < rewardObjects.Length; i++)
        {
            rewardObjects[i].SetActive(false);
        }

        nActive = 0;

        if (glowObject != null)
        {
            glowObject.SetActive(false);
            glowObject.transform.localScale = Vector3.zero;
        }
    }

    public void AddStackObjects(int amount)
    {
        if (nActive + amount > rewardObjects.Length)
        {
            // Clamped to the free slots. With 50 objects, 45 active and 10 requested, only 5 are
            // added.
            amount = rewardObjects.Length - nActive;
        }

        StartCoroutine(EnableStackObjectsRoutine(nActive, amount));
        nActive += amount;
    }

    public float CalculateAnimationDuration(int amount)
    {
        // InverseLerp clamps to the 0 to 1 range. With the defaults, 27 objects give 22/45, about
        // 0.49, and that fraction goes to duration.Lerp.
        var lerp = Mathf.InverseLerp(minRewardedObjects, maxRewardedObjects, amount);
        return duration.Lerp(lerp);
    }

    private IEnumerator EnableStackObjectsRoutine(int nActivated, int amount)
    {
        if (glowObject != null)
        {
            glowObject.SetActive(true);
        }

        var avgDuration = CalculateAnimationDuration(amount);
        // With amount 0 this divides by zero, but the loop below then never runs.
        float avgTimePerObject = avgDuration / (float)amount;

        for (int i = 0; i < amount; i++)
        {
            var rewardedObject = rewardObjects[nActivated + i];

            if (rotateRandomly)
            {
                rewardedObject.transform.localEulerAngles = Random.Range(-45.0f, 45.0f) * Vector3.up;
            }

            rewardedObject.SetActive(true);

            var waitTime = avgTimePerObject;
            // Each wait is scaled by twice timeBetweenObjects at the object's progress. If that
            // range runs from 0 to 1, the factor averages about 1, so the total stays near
            // avgDuration.
            waitTime *= 2.0f * timeBetweenObjects.Lerp(i / (float)amount);
            // A random factor from 0.67 to 1.33 keeps the objects from appearing at an even
            // rhythm.
            waitTime *= Random.Range(0.67f, 1.33f);

            if (glowObject != null)
            {
                // The glow size follows the total count reached so far, not the count in this
                // call, so it keeps growing across several calls.
                var lerp = Mathf.InverseLerp(minRewardedObjects, maxRewardedObjects, nActivated + i);
                glowObject.transform.DOScale(glowSize.Lerp(lerp) * Vector3.one, waitTime);
            }

            yield return new WaitForSeconds(waitTime);
        }
    }

    public void MoveObjects(float maxOffset, float duration)
    {
        for (int i = 0; i < rewardObjects.Length; i++)
        {
            // Offsets grow with index over the full array. With 10 objects and maxOffset 100, the
            // offsets are 0, 10 and so on up to 90. Each object needs at least one child.
            var offset = Mathf.Lerp(0, maxOffset, (float) i / (float) rewardObjects.Length);
            var rewardObject = rewardObjects[i].transform.GetChild(0);
            rewardObject.DOLocalMoveX(offset, duration).SetEase(Ease.InCubic);
        }
    }
}
