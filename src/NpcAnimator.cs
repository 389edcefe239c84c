using UnityEngine;

/// <summary>
/// Holds the NPC's animation state as the server sets it; the client never sends it.
/// </summary>
public class NpcAnimator : MonoBehaviour
{
    public AnimationType CurrentAnimation { get; private set; } = AnimationType.Idle;

    public void SetAnimation(AnimationType animationType)
    {
        if (CurrentAnimation == animationType)
        {
            return;
        }

        CurrentAnimation = animationType;
        Debug.Log($"NpcAnimator {GetComponent<NpcId>()?.GetNpcId()}: {CurrentAnimation}.");
    }
}
