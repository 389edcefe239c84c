using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Renredor.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Items on the ground (SceneItemManager, ItemManager) and the backpack's window
        /// (ContainerManagerUI). Icons come from Resources, which gives blank placeholders.
        /// </summary>
        private static void BuildItems(Transform canvas, GameObject managers)
        {
            var sceneItems = managers.AddComponent<SceneItemManager>();
            Ui.Set(sceneItems, "_sceneItemsContainer", new GameObject("SceneItems"));
            Ui.Set(sceneItems, "_sceneItemPrefab", SceneItemPrefab());
            // SceneItemManager looks potions up by ItemCode, weapons and the backpack by Name,
            // boots and containers by ItemCode.
            Ui.Set(sceneItems, "_sceneItemPotionsPrefabs", Models("HealthPotion", "ManaPotion"));
            Ui.Set(sceneItems, "_sceneItemSwordsPrefabs", Models("WoodenSword", "MageStaff", "Backpack", "LeatherBoots", "Container"));

            var worldItems = managers.AddComponent<ItemManager>();
            Ui.Set(worldItems, "_itemsContainer", new GameObject("WorldItems"));
            GameObject worldItem = EngineHost.NewPrefab("WorldItem");
            worldItem.AddComponent<ItemId>();
            Ui.Set(worldItems, "_itemPrefab", worldItem);

            var containers = managers.AddComponent<ContainerManagerUI>();
            containers.containerParent = Ui.Node(canvas, "Containers").transform;
            containers.containerPrefab = ContainerWindowPrefab();
            containers.slotPrefab = SlotPrefab();
            GameObject panelButtons = EngineHost.NewPrefab("PanelButtons");
            panelButtons.AddComponent<RectTransform>();
            panelButtons.AddComponent<Image>();
            Ui.Button(panelButtons.transform, "Use - Button", "Use");
            Ui.Button(panelButtons.transform, "Equip - Button", "Equip");
            // ContainerManagerUI wires Use and Equip itself; Unequip is left to the inspector.
            Ui.Button(panelButtons.transform, "Unequip - Button", "Unequip").onClick.AddPersistentListener(containers.UnequipItem);
            Ui.Set(containers, "panelButtons", panelButtons);
        }

        /// <summary>
        /// The shared item on the ground: its id, what it gives, a trigger the character walks
        /// into, the slot for its model and the pick-up panel that ItemToAdd shows.
        /// </summary>
        private static GameObject SceneItemPrefab()
        {
            GameObject item = EngineHost.NewPrefab("SceneItem");
            item.AddComponent<ItemId>();
            var itemToAdd = item.AddComponent<ItemToAdd>();
            var trigger = item.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.center = new Vector3(0f, 0.5f, 0f);
            trigger.size = new Vector3(1.5f, 1f, 1.5f);
            EngineHost.NewPrefab("ModelContainer", item);

            GameObject panel = EngineHost.NewPrefab("PickUp", item);
            panel.AddComponent<RectTransform>();
            panel.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            Ui.Button(panel.transform, "PickUp - Button", "Pick up").onClick.AddPersistentListener(itemToAdd.PickUpAndAddToInventory);
            panel.SetActive(false);
            Ui.Set(itemToAdd, "interactionPanel", panel);
            return item;
        }

        private static List<GameObject> Models(params string[] names)
        {
            var models = new List<GameObject>();
            foreach (string name in names)
            {
                models.Add(EngineHost.NewPrefab(name));
            }
            return models;
        }

        /// <summary>
        /// A window that DragAndDrop moves (it reads the RectTransform and the CanvasGroup), with
        /// the children ContainerManagerUI looks up.
        /// </summary>
        private static GameObject ContainerWindowPrefab()
        {
            GameObject window = EngineHost.NewPrefab("ContainerWindow");
            window.AddComponent<RectTransform>().sizeDelta = new Vector2(320f, 400f);
            window.AddComponent<Image>();
            window.AddComponent<CanvasGroup>();
            window.AddComponent<DragAndDrop>();
            Transform container = Ui.Node(window.transform, "Container").transform;
            Ui.Text(container, "Title - TMP");
            Ui.Button(container, "Close - Button", "Close");
            Ui.Node(container, "ItemsParent");
            return window;
        }

        private static GameObject SlotPrefab()
        {
            GameObject slot = EngineHost.NewPrefab("Slot");
            slot.AddComponent<RectTransform>();
            slot.AddComponent<Image>();
            var inventorySlot = slot.AddComponent<InventorySlot>();
            Ui.Set(inventorySlot, "itemIcon", Ui.Node(slot.transform, "Icon", typeof(Image)).GetComponent<Image>());
            GameObject quantityBackground = Ui.Panel(slot.transform, "QuantityBackground");
            Ui.Set(inventorySlot, "quantityBackground", quantityBackground);
            Ui.Set(inventorySlot, "quantityText", Ui.Text(quantityBackground.transform, "Quantity"));
            return slot;
        }
    }
}
