/*
 * Drives a character's automatic attacks against a creature chosen through TargetManager events.
 * Once a target is set, Update runs on a cooldown. It drops the target if the character is dead or
 * the creature has no health left, then UseWeapon checks range and acts by weapon type. A Mage
 * weapon spawns a pooled projectile, a Range weapon only checks range, and any other type sends a
 * damage request to the server. Equipping a Mage weapon builds an object pool from its projectile
 * prefab, and unequipping it destroys that pool, so the pool follows the equipped weapon.
 */
using Renredor.Client.Data;
using LiteNetLib;
using Networkshared.Packets.ClientServer;
using System;
using System.Collections;
using UnityEngine;

public class CharacterAttack : MonoBehaviour
{
    [Header("Pooler")]
    [SerializeField] private ObjectPooler objectPooler;

    [Header("Projectile Spawn Positions")]
    [SerializeField] private Transform[] projectileSpawnPositions;

    //Weapons
    [SerializeField] private float timeBetweenAttacks = 1f;

    private CharacterHealth _characterHealth;
    private CharacterMana _characterMana;
    private PlayerId _playerId;

    public CreatureInteraction CreatureTarget { get; private set; } = null;
    public EquipmentItem BootsEquipped { get; private set; }
    public WeaponItem WeaponEquipped { get; private set; }
    public bool Attacking { get; set; }

    /// <summary>
    /// Time.time after which Update may attack again; starting at 0 lets the first attack happen as
    /// soon as a target is set.
    /// </summary>
    private float timeForNextAttack = 0f;
    /// <summary>
    /// Refreshed on every UseWeapon call with the distance between this character and the target.
    /// </summary>
    public float distanceToCreature;

    /// <summary>
    /// Raised with the damage and the creature's health after a damage request is sent. It is
    /// static, so one handler hears attacks from every CharacterAttack.
    /// </summary>
    public static Action<float, CreatureHealth> EventCreatureDamaged;

    void Start()
    {
        _characterHealth = GetComponent<CharacterHealth>();
        _characterMana = GetComponent<CharacterMana>();
        _playerId = GetComponent<PlayerId>();
    }

    private void Update()
    {
        // Example: with timeBetweenAttacks 1, an attack at t=5 blocks the next until Time.time
        // passes 6. The cooldown resets after UseWeapon even when that call returns early for
        // range or mana, so a failed attempt also waits a full interval.
        if (Time.time > timeForNextAttack)
        {
            if (CreatureTarget == null)
            {
                return;
            }

            // A dead character hides the creature's selection sprite and loses its target, so
            // attacks stop until a new target is chosen.
            if (_characterHealth.Death)
            {
                CreatureTarget.DisableSelectedCreatureSprite();
                CreatureTarget = null;
                return;
            }

            if (WeaponEquipped != null)
            {
                if (!ValidateCreatureHealth())
                {
                    return;
                }

                UseWeapon();

                timeForNextAttack = Time.time + timeBetweenAttacks;
                // Attacking stays true for 0.3 s after each attempt.
                StartCoroutine(IESetConditionAttack());
            }
        }
    }

    private IEnumerator IESetConditionAttack()
    {
        Attacking = true;
        yield return new WaitForSeconds(0.3f);
        Attacking = false;
    }

    public async void EquipBoots(BootsItem bootsToEquip)
    {
        BootsEquipped = bootsToEquip;
        Debug.Log($"bootsToEquip Speed: {bootsToEquip.Speed}");
    }

    public async void UnequipBoots()
    {
        if (BootsEquipped == null)
        {
            return;
        }

        BootsEquipped = null;
    }

    /// <summary>
    /// The earlier weapon's pool is destroyed before the new weapon is stored. Only a Mage weapon
    /// then gets a new pool built from its projectile prefab, which UseWeapon draws from.
    /// </summary>
    public async void EquipWeapon(WeaponItem WeaponToEquip)
    {
        if (WeaponEquipped != null)
        {
            Singleton<DebugManager>.Instance.ShowMessage("Eliminamos el anterior pooler");
            objectPooler.DestroyPooler();
        }

        WeaponEquipped = WeaponToEquip;
        Debug.LogWarning($"WeaponToEquip Damage: {WeaponToEquip.Damage}");

        if(WeaponEquipped.WeaponType == WeaponType.Mage)
        {
            objectPooler.CreatePooler(WeaponEquipped.ProjectilePrefab.gameObject);
        }
    }

    public async void UnequipWeapon()
    {
        if (WeaponEquipped == null)
        {
            return;
        }

        if (WeaponEquipped.WeaponType == WeaponType.Mage)
        {
            objectPooler.DestroyPooler();
        }

        WeaponEquipped = null;
    }

    /// <summary>
    /// A creature at zero or less health clears the target reference without calling
    /// ShowTargetedCreature. Returning false makes Update skip both the attack and the cooldown
    /// reset.
    /// </summary>
    private bool ValidateCreatureHealth()
    {
        if (CreatureTarget.GetComponent<CreatureHealth>().CurrentHealth <= 0)
        {
            CreatureTarget = null;
            return false;
        }

        return true;
    }

    private void UseWeapon()
    {
        // Every weapon branch compares this distance with WeaponEquipped.Range; out of range shows
        // a message and nothing else happens.
        distanceToCreature = Vector3.Distance(CreatureTarget.transform.position, transform.position);

        if (WeaponEquipped.WeaponType == WeaponType.Mage)
        {
            if (distanceToCreature > WeaponEquipped.Range)
            {
                Singleton<DebugManager>.Instance.ShowMessage("No estas dentro del rango de distancia para utilizar esta arma.");
                return;
            }

            // A Mage attack also needs CurrentMana of at least ManaRequired.
            if (_characterMana.CurrentMana < WeaponEquipped.ManaRequired)
            {
                Singleton<DebugManager>.Instance.ShowMessage("No tienes suficiente energia para utilizar esta arma.");
                return;
            }

            GameObject objectProjectile = objectPooler.GetInstance();
            objectProjectile.transform.localPosition = projectileSpawnPositions[0].position;
            // The projectile is given this component before it is activated.
            objectProjectile.GetComponent<Projectile>().InitProjectile(this);
            objectProjectile.SetActive(true);
        }
        else if (WeaponEquipped.WeaponType == WeaponType.Range)
        {
            if (distanceToCreature > WeaponEquipped.Range)
            {
                Singleton<DebugManager>.Instance.ShowMessage("No estas dentro del rango de distancia para utilizar esta arma.");
                return;
            }
        }
        else
        {
            if (distanceToCreature > WeaponEquipped.Range)
            {
                Singleton<DebugManager>.Instance.ShowMessage("No estas dentro del rango de distancia para utilizar esta arma.");
                return;
            }

            var damageOutput = GetDamage();

            var creatureId = CreatureTarget.GetComponent<CreatureId>();
            var creatureName = CreatureTarget.GetComponent<CreatureName>();
            var creatureHealth = CreatureTarget.GetComponent<CreatureHealth>();
            Debug.LogWarning($"Causando {damageOutput} de damage a {creatureId.GetCreatureId()}, {creatureName.GetName()}, CurrentHealth{creatureHealth.CurrentHealth}.");

            // Only the local player's instance reports damage. Copies of other players stop here,
            // so they neither send a request nor raise EventCreatureDamaged.
            if (_playerId.GetPlayerId() != NetworkClient.Instance.LocalPlayerId)
            {
                Debug.Log("No informamos al servidor porque no soy el jugador local.");
                return;
            }

            // The float damage is truncated to int for the packet; GetDamage gives 10, so 10 is
            // sent.
            var netDamageRequest = new Net_DamageRequest()
            {
                Id = _playerId.GetPlayerId(),
                DamageAmount = (int)damageOutput,
                DamageType = DamageType.Normal,
                EntityType = EntityType.Creature,
                CharacterId = creatureId.GetCreatureId(),
            };

            NetworkClient.Instance.SendServer(netDamageRequest, DeliveryMethod.ReliableOrdered);
            EventCreatureDamaged?.Invoke(damageOutput, creatureHealth);
        }
    }

    /// <summary>
    /// Choosing the current target again toggles it off. Choosing a different one first clears the
    /// old highlight, then highlights the new target.
    /// </summary>
    private void SetCreatureTarget(CreatureInteraction creatureTargeted)
    {
        if (CreatureTarget == creatureTargeted)
        {
            ClearCreatureTarget();
            return;
        }

        if (CreatureTarget != null)
        {
            ClearCreatureTarget();
        }

        CreatureTarget = creatureTargeted;
        CreatureTarget.ShowTargetedCreature(true);
    }

    /// <summary>
    /// Does nothing when no target is set, so the not-targeted event can arrive at any time.
    /// </summary>
    private void ClearCreatureTarget()
    {
        if (CreatureTarget == null)
        {
            return;
        }

        CreatureTarget.ShowTargetedCreature(false);
        CreatureTarget = null;
    }

    /// <summary>
    /// Returns a fixed 10 regardless of weapon or target.
    /// </summary>
    public float GetDamage()
    {
        return 10;
    }

    /// <summary>
    /// Draws the equipped weapon's range as a green wire sphere in the editor view.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (WeaponEquipped != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, WeaponEquipped.Range);
        }
    }

    private void OnEnable()
    {
        // Adding the handlers here and removing them in OnDisable stops the static events from
        // reaching a disabled component.
        TargetManager.EventCreatureTargeted += SetCreatureTarget;
        TargetManager.EventCreatureNotTargeted += ClearCreatureTarget;
    }

    private void OnDisable()
    {
        TargetManager.EventCreatureTargeted -= SetCreatureTarget;
        TargetManager.EventCreatureNotTargeted -= ClearCreatureTarget;
    }
}
