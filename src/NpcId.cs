/*
 * Keeps the id string that SceneNpcManager assigns to each spawned NPC object.
 */
using UnityEngine;

public class NpcId : MonoBehaviour
{
    [SerializeField]
    private string npcId;
    public void SetNpcId(string npcId){
        this.npcId = npcId;
    }
    public string GetNpcId(){
        return this.npcId;
    }
}
