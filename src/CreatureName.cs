using TMPro;
using UnityEngine;

/// <summary>
/// Displays the creature's name above it through TextMeshPro.
/// </summary>
public class CreatureName : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _name;

    public void SetName(string creatureName)
    {
        _name.text = creatureName.ToString();
    }

    public string GetName()
    {
        return _name.text;
    }

    public void HideNameBar()
    {
        // Accede al padre del componente TextMeshProUGUI
        Transform padre = _name.transform.parent;

        // Si el componente TextMeshProUGUI tiene un padre, desactívalo
        if (padre != null)
        {
            // Desactiva el objeto padre colocándolo inactivo
            padre.gameObject.SetActive(false);
        }
        else
        {
            Debug.LogWarning("El componente TextMeshProUGUI no tiene un padre.");
        }

    }

}
