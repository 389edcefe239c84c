/*
 * Hides a creature's selection marker and its child canvas when its health component reports
 * death. Awake caches the sibling health and interaction components and the first child Canvas.
 * OnEnable subscribes the death handler and OnDisable removes it, so the handler runs only while
 * this object is enabled.
 */
using UnityEngine;

public class CreatureController : MonoBehaviour
{
    private CreatureHealth _creatureHealth;
    private CreatureInteraction _creatureInteraction;
    private Canvas creatureCanvas;

    /// <summary>
    /// Unity runs Awake before OnEnable on the same object, so _creatureHealth is already set when
    /// OnEnable subscribes to its event.
    /// </summary>
    private void Awake()
    {
        _creatureHealth = GetComponent<CreatureHealth>();
        _creatureInteraction = GetComponent<CreatureInteraction>();
        creatureCanvas = GetComponentInChildren<Canvas>();
    }

    private void CreatureDeathResponse(DamageSource source)
    {
        Debug.LogWarning("CreatureController: " + source.ToString() + ".");
        _creatureInteraction.DisableSelectedCreatureSprite();
        creatureCanvas.enabled = false;
    }

    private void OnEnable()
    {
        _creatureHealth.EventCreatureDeath += CreatureDeathResponse;
    }

    private void OnDisable()
    {
        _creatureHealth.EventCreatureDeath -= CreatureDeathResponse;
    }
}
