using LiteNetLib;
using Networkshared.Packets.ClientServer;
using UnityEngine;

/// <summary>
/// Holds the character's animation state. The local character reports each change to the server,
/// which relays it to the other clients; remote characters only take what arrives.
/// </summary>
public class PlayerAnimator : MonoBehaviour
{
    public AnimationType CurrentAnimation { get; private set; } = AnimationType.Idle;

    /// <summary>
    /// PlayerMovement clears this while there is move input, so the next stop sends Idle once
    /// instead of every frame without input.
    /// </summary>
    public bool _isIdleSent = true;

    public void SetWalking(bool walking)
    {
        if (walking)
        {
            if (CurrentAnimation == AnimationType.Walk)
            {
                return;
            }

            _isIdleSent = false;
            ChangeAnimation(AnimationType.Walk);
            return;
        }

        if (_isIdleSent)
        {
            return;
        }

        _isIdleSent = true;
        ChangeAnimation(AnimationType.Idle);
    }

    /// <summary>
    /// For remote characters, from the server's animation packets and status snapshots.
    /// </summary>
    public void SetAnimation(AnimationType animationType)
    {
        if (animationType == AnimationType.Dead)
        {
            SetAnimationDead();
            return;
        }

        CurrentAnimation = animationType;
        _isIdleSent = animationType == AnimationType.Idle;
        Debug.Log($"PlayerAnimator {GetPlayerId()}: {CurrentAnimation}.");
    }

    public void SetAnimationDead()
    {
        ChangeAnimation(AnimationType.Dead);
    }

    public void RestoreCharacter()
    {
        enabled = true;
        _isIdleSent = true;
        ChangeAnimation(AnimationType.Idle);
    }

    private void ChangeAnimation(AnimationType animationType)
    {
        if (CurrentAnimation == animationType)
        {
            return;
        }

        CurrentAnimation = animationType;
        Debug.Log($"PlayerAnimator {GetPlayerId()}: {CurrentAnimation}.");

        if (GetPlayerId() != NetworkClient.Instance.LocalPlayerId)
        {
            return;
        }

        var netAnimationRequest = new Net_AnimationRequest()
        {
            Id = GetPlayerId(),
            EntityType = EntityType.Character,
            AnimationType = animationType.ToString()
        };

        NetworkClient.Instance.SendServer(netAnimationRequest, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Read on each call because PlayersManager sets the animation of a new character before its
    /// Start has run.
    /// </summary>
    private string GetPlayerId()
    {
        PlayerId playerId = GetComponent<PlayerId>();
        return playerId != null ? playerId.GetPlayerId() : null;
    }
}
