/*
 * Sorts each collider entering or leaving the trigger into one of four id sets, chosen by the id
 * component found on the collider or its parents, and exposes the sets read-only. TryGetEntity
 * picks the set and the id; the two trigger callbacks only add or remove, and they log only when
 * the set actually changed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the trigger box that PlayersManager hangs on the local character and keeps track of
/// the creatures, NPCs, other characters and items inside it.
/// </summary>
public class VisionTriggerHandler : MonoBehaviour
{
    /// <summary>
    /// There is one set per entity kind, keyed by the id string, so an id is held once however many
    /// of its colliders enter.
    /// </summary>
    private readonly HashSet<string> visibleCreatures = new HashSet<string>();
    private readonly HashSet<string> visibleNpcs = new HashSet<string>();
    private readonly HashSet<string> visibleCharacters = new HashSet<string>();
    private readonly HashSet<string> visibleItems = new HashSet<string>();

    public IReadOnlyCollection<string> VisibleCreatures => visibleCreatures;
    public IReadOnlyCollection<string> VisibleNpcs => visibleNpcs;
    public IReadOnlyCollection<string> VisibleCharacters => visibleCharacters;
    public IReadOnlyCollection<string> VisibleItems => visibleItems;

    private void OnTriggerEnter(Collider other)
    {
        // The && leaves the null set untouched when TryGetEntity fails, and Add returns false for
        // an id already held, so only the first entry is logged.
        if (TryGetEntity(other, out HashSet<string> visible, out string id, out EntityType entityType) && visible.Add(id))
        {
            Debug.Log($"VisionTrigger: {entityType} {id} enters the vision.");
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (TryGetEntity(other, out HashSet<string> visible, out string id, out EntityType entityType) && visible.Remove(id))
        {
            Debug.Log($"VisionTrigger: {entityType} {id} leaves the vision.");
        }
    }

    /// <summary>
    /// Looked up in parents because the colliders sit on the entities' models. The character's
    /// own colliders are skipped.
    /// </summary>
    private bool TryGetEntity(Collider other, out HashSet<string> visible, out string id, out EntityType entityType)
    {
        visible = null;
        id = null;
        // These are placeholder values for the false cases; callers never read them because &&
        // stops first.
        entityType = EntityType.Character;

        // The components are checked in this order, so an object carrying several id components
        // counts only as the first one found: creature, then NPC, then character, then item.
        CreatureId creatureId = other.GetComponentInParent<CreatureId>();
        if (creatureId != null)
        {
            visible = visibleCreatures;
            id = creatureId.GetCreatureId();
            entityType = EntityType.Creature;
            // A null id gives false, so nothing is added or removed.
            return id != null;
        }

        NpcId npcId = other.GetComponentInParent<NpcId>();
        if (npcId != null)
        {
            visible = visibleNpcs;
            id = npcId.GetNpcId();
            entityType = EntityType.Npc;
            return id != null;
        }

        PlayerId playerId = other.GetComponentInParent<PlayerId>();
        if (playerId != null)
        {
            // A PlayerId on this object's parent transform belongs to the character carrying the
            // trigger; returning false keeps that character out of visibleCharacters.
            if (playerId.transform == transform.parent)
            {
                return false;
            }

            visible = visibleCharacters;
            id = playerId.GetPlayerId();
            entityType = EntityType.Character;
            return id != null;
        }

        ItemId itemId = other.GetComponentInParent<ItemId>();
        if (itemId != null)
        {
            visible = visibleItems;
            id = itemId.GetItemId();
            entityType = EntityType.Item;
            return id != null;
        }

        return false;
    }
}
