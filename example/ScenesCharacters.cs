/*
 * Builds the character-selection scene: a background image, the Characters panel with its Rows
 * container, a Loading panel with a Tweener, and a CharacterRow prefab that
 * CharacterSelectionManager receives along with the canvas and the container. The Create button
 * switches from the list to the CreateCharacter panel itself, while Back calls
 * CharacterCreationManager.CharacterList. The creation panel holds a name field and a two-toggle
 * gender group wired into CharacterCreationManager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Renredor.Example
{
    public static partial class Scenes
    {
        private static void BuildCharacters()
        {
            BuildCommon();
            Transform canvas = Canvas();
            // The background image comes first under the canvas, ahead of the panels.
            Ui.Node(canvas, "Image", typeof(Image));

            GameObject characters = Ui.Panel(canvas, "Characters");
            Ui.Text(characters.transform, "Title", "Characters");
            Transform rows = Ui.Node(characters.transform, "Rows").transform;
            GameObject loading = Ui.Panel(characters.transform, "Loading", false);
            ((RectTransform)loading.transform).sizeDelta = new Vector2(400f, 120f);
            Ui.Text(loading.transform, "Text", "Loading...");
            loading.AddComponent<Tweener>();

            // Each row made from this prefab has Name and Gender texts under a clickable Image.
            GameObject rowPrefab = EngineHost.NewPrefab("CharacterRow");
            rowPrefab.AddComponent<Image>();
            rowPrefab.AddComponent<Button>();
            Ui.Text(rowPrefab.transform, "Name");
            Ui.Text(rowPrefab.transform, "Gender");

            var selection = characters.AddComponent<CharacterSelectionManager>();
            Ui.Set(selection, "canvasRoot", canvas);
            Ui.Set(selection, "rowsContainer", rows);
            Ui.Set(selection, "characterRowPrefab", rowPrefab);

            // Created before the Create button so the button's lambda can switch to it; created
            // with false, so it appears only through that switch.
            GameObject creation = Ui.Panel(canvas, "CreateCharacter", false);
            Ui.Button(characters.transform, "Create - Button", "Create character", () =>
            {
                // The lambda captures both panels and hides the list before showing the creation
                // panel.
                characters.SetActive(false);
                creation.SetActive(true);
            });

            TMP_InputField name = Ui.Input(creation.transform, "Name");
            GameObject gender = Ui.Node(creation.transform, "Gender");
            var group = gender.AddComponent<ToggleGroup>();
            // With switching off allowed and both toggles starting off, no gender is chosen until
            // one is clicked.
            group.allowSwitchOff = true;
            foreach (string label in new[] { "Male", "Female" })
            {
                var toggle = Ui.Node(gender.transform, label).AddComponent<Toggle>();
                toggle.isOn = false;
                toggle.group = group;
                Ui.Text(toggle.transform, "Label", label);
            }
            Button create = Ui.Button(creation.transform, "Create - Button", "Create");
            var creationManager = creation.AddComponent<CharacterCreationManager>();
            Ui.Set(creationManager, "nameInputField", name);
            Ui.Set(creationManager, "genderToggleGroup", group);
            Ui.Set(creationManager, "createButton", create);
            Ui.Set(creationManager, "_createButtonText", create.GetComponentInChildren<TextMeshProUGUI>(true));
            Ui.Set(creationManager, "_loadingUI", Ui.Text(creation.transform, "Loading", "Creating character...", false).gameObject);
            Ui.Set(creationManager, "errorMessage", Ui.Text(creation.transform, "Error", "", false));
            // Back goes through CharacterCreationManager.CharacterList rather than toggling panels
            // here.
            Ui.Button(creation.transform, "Back - Button", "Back", creationManager.CharacterList);
        }
    }
}
