using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TabInputField : MonoBehaviour
{
    public List<TMP_InputField> inputFields = new List<TMP_InputField>();
    /// <summary>
    /// Index of the focused field. Tab wraps with modulo: with 3 fields, Shift+Tab from 0 gives (0
    /// - 1 + 3) % 3 = 2, and Tab from 2 gives 0.
    /// </summary>
    private int inputSelected;

    // Start is called before the first frame update
    private void Start()
    {
        // Check the assigned list of input fields fo avoid errors
        if (inputFields.Count == 0)
        {
            Debug.LogWarning("No se han asignado campos de entrada en la lista.");
            return;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Check the assigned list of input fields fo avoid errors
        if (inputFields.Count == 0)
        {
            return;
        }

        // Use Tab and Shift + Tab for change
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Check if left/right shift is pressed
            bool shiftHeld = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

            // Go to the previus input field if shift is pressed
            // Go to the next input field if shift is not pressed
            inputSelected = shiftHeld ? (inputSelected - 1 + inputFields.Count) % inputFields.Count: (inputSelected + 1) % inputFields.Count;

            // Select the input field
            SelectInputField();
        }
    }

    private void SelectInputField()
    {
        if (inputSelected >= 0 && inputSelected < inputFields.Count)
        {
            inputFields[inputSelected].Select();
        }
    }

    /// <summary>
    /// Call when a field is focused by mouse so the next Tab continues from it; fields not in the
    /// list are ignored.
    /// </summary>
    public void SetSelectedInput(TMP_InputField field)
    {
        int index = inputFields.IndexOf(field);
        if (index != -1)
        {
            inputSelected = index;
        }
    }
}
