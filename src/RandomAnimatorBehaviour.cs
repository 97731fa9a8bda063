/*
 * Component that writes a random value from 0 to 1 into an Animator float parameter at the start
 * of each transition on one layer. It destroys itself in `Awake` if no Animator is present.
 */
using UnityEngine;

public class RandomAnimatorBehaviour : MonoBehaviour
{
    [SerializeField]
    private string randomFloatID = "random";
    [SerializeField]
    private int layer;

    private Animator animator;
    private bool assigned;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        if (animator == null)
            Destroy(this);
    }

    private void Update()
    {
        if (animator.IsInTransition(layer))
        {
            // The `assigned` flag limits the write to once per transition. It clears when the
            // layer leaves the transition.
            if (!assigned)
            {
                SetRandomValue();
                assigned = true;
            }
        }
        else if (assigned)
        {
            assigned = false;
        }
    }

    private void SetRandomValue()
    {
        animator.SetFloat(randomFloatID, Random.Range(0f, 1f));
    }
}
