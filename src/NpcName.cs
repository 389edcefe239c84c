/*
 * Shows an NPC's name in a TextMeshPro label and can hide its name bar.
 */
using UnityEngine;
using TMPro;
public class NpcName : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _username;
    public void SetName(string characterName)
    {
        _username.text = characterName.ToString();
    }

    public string GetName(){
        return _username.text;
    }

    /// <summary>
    /// Deactivates the label's parent, which hides everything under it; if there is no parent, it
    /// only logs a warning.
    /// </summary>
    public void HideNameBar(){
       Transform parentTransform = _username.transform.parent;
        if (parentTransform != null)
        {
            parentTransform.gameObject.SetActive(false);
        }
        else
        {
            Debug.LogWarning("El componente TextMeshProUGUI no tiene un padre.");
        }
    }
}
