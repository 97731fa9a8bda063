/*
 * Shows this GameObject only when Initialize receives the PlayerType set in the Inspector, and
 * hides it otherwise.
 */
using Pelsara.Mirage.Configs.Players;
using UnityEngine;

public class ActivateOnPlayerType : MonoBehaviour
{
    [SerializeField]
    private PlayerType playerType;

    public void Initialize(PlayerType type)
    {
        gameObject.SetActive(playerType == type);
    }
}
