using UnityEngine;

/// <summary>
/// Holds the creature's animation state as the server sets it; the client never sends it.
/// </summary>
public class CreatureAnimator : MonoBehaviour
{
    public AnimationType CurrentAnimation { get; private set; } = AnimationType.Idle;

    public void SetAnimation(AnimationType animationType)
    {
        if (CurrentAnimation == animationType)
        {
            return;
        }

        CurrentAnimation = animationType;
        Debug.Log($"CreatureAnimator {GetComponent<CreatureId>()?.GetCreatureId()}: {CurrentAnimation}.");
    }
}
