/*
 * On each left click, casts a ray from the camera through the pointer; if it hits a collider on
 * the "Creature" layer, that creature becomes the current target. Clicks over UI that also hit any
 * collider within 1000 units are ignored. Only creatures with health above zero are announced
 * through the static EventCreatureTargeted action. SetPlayerReference supplies the player's health
 * component, which is read whenever a dead creature is clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class TargetManager : MonoBehaviour
{

    /// <summary>
    /// Static, so listeners can subscribe without holding this instance.
    /// </summary>
    public static System.Action<CreatureInteraction> EventCreatureTargeted;
    public static System.Action EventCreatureNotTargeted;


    [SerializeField]
    private Camera mainCamera;

    [SerializeField]
    LayerMask targetLayer;

    GameObject currentTarget;

    CharacterHealth _characterHealth;
    
    public CreatureInteraction CreatureTargeted { get; set; }

    // Update is called once per frame
    void Update()
    {
        
        TargetCreature();

    }

    void TargetCreature()
    {
        if (Input.GetMouseButtonDown(0))
        {
            
            Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
            
            RaycastHit hit;
            // Both conditions must hold: a click over UI that hits nothing within 1000 units still
            // falls through to the creature raycast.
            if (EventSystem.current.IsPointerOverGameObject() && Physics.Raycast(ray, out hit, 1000f))
            {
                Debug.LogWarning("Target Idk");
                return;
            }

            if (Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask.GetMask("Creature")))
            {
                Debug.LogWarning("Creature");
                // GetComponentInParent lets a hit on a child collider resolve to the creature
                // root, and CreatureTargeted is replaced even when the creature turns out to be
                // dead.
                CreatureTargeted = hit.collider.GetComponentInParent<CreatureInteraction>();
                currentTarget = hit.collider.gameObject;
                Debug.LogWarning("CreatureTargeted: "+CreatureTargeted?.name+". currentTarget: "+currentTarget.name+".");
                CreatureHealth creatureHealth = CreatureTargeted.GetComponent<CreatureHealth>();
                Debug.LogWarning($"creatureHealth: {creatureHealth?.CurrentHealth}. Death: {creatureHealth?.Death}. CanBeHealed: {creatureHealth?.CanBeHealed}");
                
                if (creatureHealth.CurrentHealth <= 0 || creatureHealth.Death)
                {
                    Debug.LogWarning($"_characterHealth.transform.position: {_characterHealth?.transform?.position} == currentTarget.transform.position: {currentTarget?.transform?.position}");
                    float distance = Vector3.Distance(_characterHealth.transform.position, currentTarget.transform.position);
                }
                if (creatureHealth.CurrentHealth > 0){
                    
                    EventCreatureTargeted?.Invoke(CreatureTargeted);
                }
                
            }else{
                Debug.LogWarning("No se ha seleccionado nada");
            }
        }
    }
    public void SetPlayerReference(CharacterHealth characterHealth)
    {
        _characterHealth = characterHealth;
    }
}
