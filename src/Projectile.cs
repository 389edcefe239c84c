using LiteNetLib;
using Networkshared.Packets.ClientServer;
using UnityEngine;

/// <summary>
/// A pooled shot of a mage weapon: it flies to the attacker's target, reports the hit and goes
/// back to the pool by deactivating itself.
/// </summary>
public class Projectile : MonoBehaviour
{
    [SerializeField] private float speed = 10f;
    [SerializeField] private float maxLifeTime = 5f;

    private const float HitDistance = 0.1f;

    private CharacterAttack _characterAttack;
    private CreatureInteraction _target;
    private float _lifeTimeLeft;

    /// <summary>
    /// The target is taken now, so a shot already in the air still lands if the attacker picks
    /// another target.
    /// </summary>
    public void InitProjectile(CharacterAttack characterAttack)
    {
        _characterAttack = characterAttack;
        _target = characterAttack.CreatureTarget;
        _lifeTimeLeft = maxLifeTime;
    }

    private void Update()
    {
        // A target destroyed in flight, or a shot that never arrives, returns to the pool.
        _lifeTimeLeft -= Time.deltaTime;
        if (_target == null || _characterAttack == null || _lifeTimeLeft <= 0f)
        {
            gameObject.SetActive(false);
            return;
        }

        Vector3 targetPosition = _target.transform.position;
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);

        if (Vector3.Distance(transform.position, targetPosition) <= HitDistance)
        {
            Hit();
        }
    }

    private void Hit()
    {
        gameObject.SetActive(false);

        CreatureHealth creatureHealth = _target.GetComponent<CreatureHealth>();
        CreatureId creatureId = _target.GetComponent<CreatureId>();
        if (creatureHealth == null || creatureId == null || creatureHealth.Death)
        {
            return;
        }

        float damageOutput = _characterAttack.GetDamage();
        PlayerId playerId = _characterAttack.GetComponent<PlayerId>();
        Debug.LogWarning($"Projectile deals {damageOutput} damage to {creatureId.GetCreatureId()}, CurrentHealth: {creatureHealth.CurrentHealth}.");

        // Every client sees every character's shots; only the shooter's own client reports them.
        if (playerId == null || playerId.GetPlayerId() != NetworkClient.Instance.LocalPlayerId)
        {
            return;
        }

        var netDamageRequest = new Net_DamageRequest()
        {
            Id = playerId.GetPlayerId(),
            DamageAmount = (int)damageOutput,
            DamageType = DamageType.Normal,
            EntityType = EntityType.Creature,
            CharacterId = creatureId.GetCreatureId(),
        };

        NetworkClient.Instance.SendServer(netDamageRequest, DeliveryMethod.ReliableOrdered);
        CharacterAttack.EventCreatureDamaged?.Invoke(damageOutput, creatureHealth);
    }
}
