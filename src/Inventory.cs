using UnityEngine;

/// <summary>
/// Points the items' own Use code at the local character; the slots themselves live in
/// ContainerManager.
/// </summary>
public class Inventory : Singleton<Inventory>
{
    [SerializeField]
    private Character character;

    public Character Character => character;

    public void SetPlayer(Character character)
    {
        this.character = character;
        Debug.Log($"Inventory owner: {character?.GetComponent<PlayerId>()?.GetPlayerId()}.");
    }
}
