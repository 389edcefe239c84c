/*
 * Shows a character's name on a TextMeshPro label; GetName reads the label back, so the label text
 * is the only stored copy.
 */
using UnityEngine;
using TMPro;

public class CharacterName : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _username;

    public void SetName(string characterName)
    {
        _username.text = characterName.ToString();
    }

    public string GetName()
    {
        return _username.text;
    }

    /// <summary>
    /// Hides the label's parent object and the whole name bar with it; with no parent, only a
    /// warning is logged.
    /// </summary>
    public void HideNameBar()
    {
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
