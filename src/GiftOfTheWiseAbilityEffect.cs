/*
 * Shows the first amount crystals in their active form and the rest in their inactive form, and
 * returns the active crystals it switched on. For example, with four crystals of each kind and
 * amount 2, active crystals 0 and 1 and inactive crystals 2 and 3 are shown.
 */
using UnityEngine;

public class GiftOfTheWiseAbilityEffect : MonoBehaviour
{
    #region Editor variables
    [SerializeField] private GameObject[] activeCrystals;
    [SerializeField] private GameObject[] inactiveCrystals;
    #endregion

    #region Public methods
    public GameObject[] SetCrystalsActive(int amount)
    {
        GameObject[] tempGameObject = new GameObject[amount];

        for (int i = 0; i < activeCrystals.Length; i++)
        {
            bool isActive = i < amount;
            activeCrystals[i].SetActive(isActive);

            if (isActive)
                tempGameObject[i] = activeCrystals[i];
        }

        for (int i = 0; i < inactiveCrystals.Length; i++)
        {
            inactiveCrystals[i].SetActive(i >= amount);
        }

        return tempGameObject;
    }
    #endregion
}
