/*
 * Exercises items on the ground, pickup and the backpack window, driving the host's UI while
 * RemotePlayer sessions talk to the server directly. EnterAfter lets an earlier session of the
 * same account prepare the character through requests and close before the host signs in, so the
 * host loads the prepared state; the other tests start with a new account. The helpers read the
 * backpack through the EquipmentManager and ContainerManager singletons and its slot views by
 * index, so they need the character and the window to exist. Some tests write into the live slot
 * array to fill the backpack without the server.
 */
using System;
using System.Linq;
using NetworkShared.Packets.ServerClient;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;
using Renredor.Client.Data;
using Renredor.Client.PacketHandlers;
using Renredor.Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Renredor.Tests
{
    public class ItemTests : HostFixture
    {
        private const string Local = "Players/MalePlayer(Clone)";
        private const string Window = "Canvas/Containers/ContainerWindow(Clone)";
        private const string Buttons = "Canvas/Containers/PanelButtons(Clone)";
        private RemotePlayer _other;

        /// <summary>
        /// The second player is disposed before the base reset, which stops the server afterwards.
        /// </summary>
        public override void Dispose()
        {
            _other?.Dispose();
            base.Dispose();
        }

        private CharacterAttack Attack => Find(Local).GetComponent<CharacterAttack>();

        /// <summary>
        /// Looked up on every read, so it follows whichever item sits in the container equipment
        /// slot.
        /// </summary>
        private string BackpackId => EquipmentManager.Instance.currentEquipment[(int)EquipmentSlot.Container].ID;

        /// <summary>
        /// The array is the one ContainerManager holds, so writing into it, as the stone loops do,
        /// changes the container's real contents.
        /// </summary>
        private Item[] Slots => ContainerManager.Instance.ContainerSlots[BackpackId];

        /// <summary>
        /// The index follows GetComponentsInChildren order, which is the slot views' order under
        /// ItemsParent.
        /// </summary>
        private InventorySlot SlotView(int index) => Find(Window + "/Container/ItemsParent").GetComponentsInChildren<InventorySlot>()[index];

        private GameObject Icon(int index) => SlotView(index).transform.Find("Icon").gameObject;

        private string Quantity(int index) => SlotView(index).transform.Find("QuantityBackground/Quantity").GetComponent<TMP_Text>().text;

        private ItemToAdd[] OnGround => Find("SceneItems").GetComponentsInChildren<ItemToAdd>();

        /// <summary>
        /// Null once the item has left the ground; Single also throws if two ground items share a
        /// name, which catches duplicates.
        /// </summary>
        private ItemToAdd Ground(string name) => OnGround.SingleOrDefault(i => i.InventoryItem.Name == name);

        private void ClickSlot(int index)
        {
            EngineHost.Click(SlotView(index).gameObject);
            // The step lets a frame process the click, such as showing or hiding the buttons
            // panel, before the caller asserts.
            Host.Step();
        }

        /// <summary>
        /// An earlier session of the account "Ana Luz" gets its character ready through the server
        /// (picks items up, takes damage, spends mana) and leaves; then the host signs in with it.
        /// </summary>
        private void EnterAfter(Action<RemotePlayer, SceneItemNetDto[]> before)
        {
            // The earlier session is disposed at the end of this block, before the host signs in
            // with the same account.
            using (RemotePlayer earlier = new RemotePlayer(Server.Port).Enter("Ana Luz"))
            {
                earlier.Send(new Net_SceneItemStatusRequest());
                // The callback gets the ground list from the status answer, which PickUp needs for
                // the items' IDs.
                before(earlier, earlier.Until<Net_OnSceneItemStatus>().ItemList);
            }
            Run("click Canvas/Menu/Login - Button");
            Run("type Canvas/Login/SignIn/Username Ana Luz");
            Run("type Canvas/Login/SignIn/Password secret123");
            Run("click Canvas/Login/SignIn/Login - Button");
            WaitForScene(Scenes.Characters);
            WaitUntil(() => Find("Canvas/Characters/Rows/Ana Luz") != null, what: "the character's row");
            Run("click Canvas/Characters/Rows/Ana Luz");
            // Both the character and the backpack window are awaited, since the slot helpers index
            // the window.
            WaitUntil(() => Find(Local) != null && Find(Window) != null, what: "the character and its backpack");
        }

        private static void PickUp(RemotePlayer player, SceneItemNetDto[] ground, string name, ActionType action, int quantity = 0)
        {
            // Answers are counted before sending so the wait ends only on a new one; after the
            // sword's answer the count is 1, and the boots' pickup waits for 2.
            int answers = player.Received<Net_OnItemPickUp>().Count;
            player.Send(new Net_ItemPickUpRequest { itemId = ground.Single(g => g.Item.Name == name).Id, itemCode = "", quantity = quantity, containerItemId = "", ActionType = action, CurrentItemSlotIndex = -1, NewItemSlotIndex = -1 });
            player.Until<Net_OnItemPickUp>(() => player.Received<Net_OnItemPickUp>().Count > answers);
        }

        [Fact]
        public void EnteringEquipsTheWeaponAndBootsAndOpensTheBackpack()
        {
            EnterAfter((earlier, ground) =>
            {
                PickUp(earlier, ground, "WoodenSword", ActionType.PickUpAndEquipItem);
                PickUp(earlier, ground, "LeatherBoots", ActionType.PickUpAndEquipItem);
            });
            WaitUntil(() => Attack.BootsEquipped != null, what: "the boots");

            Assert.Equal("WoodenSword", Attack.WeaponEquipped.Name);
            Assert.Equal("LeatherBoots", Attack.BootsEquipped.Name);
            Assert.Equal("Speed 3", Text("Canvas/PlayerPanel/SpeedText"));
            Assert.Equal("Backpack", Text(Window + "/Container/Title - TMP"));
            // Eight slot views: the two potion stacks take slots 0 and 1, so slot 2 is empty with
            // its icon hidden.
            Assert.Equal(8, Find(Window + "/Container/ItemsParent").transform.childCount);
            Assert.Equal("HealthPotion 5", Icon(0).GetComponent<Image>().sprite.name + " " + Quantity(0));
            Assert.Equal("ManaPotion 5", Icon(1).GetComponent<Image>().sprite.name + " " + Quantity(1));
            Assert.False(Icon(2).activeSelf);
        }

        [Fact]
        public void ItemsOnTheGroundShowTheirModelsAndQuantitiesAndLeaveWhenTaken()
        {
            EnterMap("Ana Luz", "Hero One");
            // Both the item components and the world models must reach six before they are
            // compared.
            WaitUntil(() => OnGround.Length == 6 && Find("WorldItems").transform.childCount == 6, what: "the items on the ground");

            // Each entry is the model's name without "(Clone)" plus its quantity, in OnGround
            // order.
            Assert.Equal(new[] { "HealthPotion 5", "ManaPotion 5", "WoodenSword 1", "MageStaff 1", "LeatherBoots 1", "Container 1" },
                OnGround.Select(i => i.transform.Find("ModelContainer").GetChild(0).name.Replace("(Clone)", "") + " " + i.QuantityToAdd));
            Assert.Equal(new Vector3(17f, 0f, 15f), Ground("HealthPotion").transform.position);
            Assert.Equal(new Vector3(17f, 0f, 15f), Find("WorldItems").transform.GetChild(0).position);

            _other = new RemotePlayer(Server.Port).Enter("Eva Sol", "Female");
            _other.Send(new Net_SceneItemStatusRequest());
            // The other player takes the potions into its own container, so the host should only
            // see them leave.
            PickUp(_other, _other.Until<Net_OnSceneItemStatus>().ItemList, "HealthPotion", ActionType.PickUpAtOwnerContainer);
            WaitUntil(() => Ground("HealthPotion") == null && Find("WorldItems").transform.childCount == 5, what: "the potions to leave");
            Assert.Equal(5, OnGround.Length);
            // With the potions gone, the first world model is the next item, at (17, 0, 17).
            Assert.Equal(new Vector3(17f, 0f, 17f), Find("WorldItems").transform.GetChild(0).position);
            // The potions went to the other player, so the host's first empty slot stays empty.
            Assert.Null(Slots[2]);
        }

        [Fact]
        public void WalkingIntoAnItemShowsItsPanelToTheLocalPlayerOnlyAndItsButtonPicksItUp()
        {
            EnterMap("Ana Luz", "Hero One");
            _other = new RemotePlayer(Server.Port).Enter("Eva Sol", "Female");
            WaitUntil(() => Find("Players/FemalePlayer(Clone)") != null && OnGround.Length == 6, what: "the other player and the items");
            GameObject potionPanel = Ground("HealthPotion").transform.Find("PickUp").gameObject;
            // Moves the other player through the server onto the potions' cell, (17, 0, 15).
            _other.Send(new Net_MovementRequest { Id = _other.CharacterId, EntityType = EntityType.Character, Position = new Position(17f, 0f, 15f) });
            WaitUntil(() => Find("Players/FemalePlayer(Clone)").transform.position.x == 17f, what: "the other player on the potions");
            // The other player standing on the potions leaves the panel hidden.
            Assert.False(potionPanel.activeSelf);

            // Half a second to the right brings the local player onto the potions, and the same to
            // the left takes it off.
            Run("hold Horizontal 1 0.5");
            Assert.True(potionPanel.activeSelf);
            Run("hold Horizontal -1 0.5");
            Assert.False(potionPanel.activeSelf);

            // The weapon slot is free: the sword is equipped, and leaves the ground everywhere.
            Run("hold Horizontal -1 1");
            ItemToAdd sword = Ground("WoodenSword");
            string swordId = sword.GetComponent<ItemId>().GetItemId();
            EngineHost.Click(sword.transform.Find("PickUp/PickUp - Button").gameObject);
            WaitUntil(() => Attack.WeaponEquipped != null, what: "the sword");
            Assert.Equal("WoodenSword", Attack.WeaponEquipped.Name);
            WaitUntil(() => Ground("WoodenSword") == null, what: "the sword to leave the ground");
            // Waits until the other session is told to delete the sword's ID, so the removal
            // reached the other client too.
            _other.Until<Net_OnDeleteSceneEntity>(() => _other.Received<Net_OnDeleteSceneEntity>().Any(d => d.EntityId == swordId));

            // The weapon slot is taken: the staff goes into the backpack's first empty slot.
            Run("hold Vertical 1 1");
            EngineHost.Click(Ground("MageStaff").transform.Find("PickUp/PickUp - Button").gameObject);
            // Slot 2 is the first empty slot after the two potion stacks.
            WaitUntil(() => Slots[2] != null, what: "the staff in the backpack");
            Assert.Equal("MageStaff", Slots[2].Name);
            Assert.True(Icon(2).activeSelf);

            // A full backpack: the potions stay on the ground with the code's message.
            for (int i = 3; i < 8; i++)
            {
                // Slots 3 to 7 are filled straight in the live array, leaving no empty slot.
                Slots[i] = new Item { ID = "stone-" + i, Name = "Stone" };
            }
            Run("hold Horizontal 1 2");
            EngineHost.Click(Ground("ManaPotion").transform.Find("PickUp/PickUp - Button").gameObject);
            // Nothing changes to wait for when the pickup is refused, so a fixed half second of
            // game time passes.
            Host.Wait(0.5f);
            Assert.Equal("No hay espacio disponible.", Text("Canvas/Debug/Message"));
            Assert.NotNull(Ground("ManaPotion"));

            // The other player logs out standing on the potions: its collider goes without a trigger exit.
            _other.Dispose();
            WaitUntil(() => Find("Players/FemalePlayer(Clone)") == null, what: "the other player to leave");
            // A few more frames give any exception from the lost collider time to be logged.
            Host.Wait(0.2f);
            Assert.DoesNotContain(Logs, log => log.Contains("Exception"));
        }

        [Fact]
        public void TheBackpackUsesEquipsAndUnequipsItsItemsAndCloses()
        {
            EnterAfter((earlier, ground) =>
            {
                PickUp(earlier, ground, "WoodenSword", ActionType.PickUpAtOwnerContainer);
                PickUp(earlier, ground, "MageStaff", ActionType.PickUpAtOwnerContainer);
                // 30 damage takes health from 100 to 70, and -30 mana takes mana from 100 to 70.
                earlier.Send(new Net_DamageRequest { Id = "creature", CharacterId = earlier.CharacterId, DamageAmount = 30, DamageType = DamageType.Normal, EntityType = EntityType.Character });
                earlier.Send(new Net_CharacterManaRequest { Amount = -30, Mana = new Mana(100, 100) });
                // The wait on the mana answer, the last request, keeps the session open until it
                // is handled.
                earlier.Until<Net_OnCharacterMana>();
            });
            Assert.Equal("70/100", Text("Canvas/PlayerPanel/HealthText"));

            ClickSlot(0);
            // The buttons panel opens 50 units right and 150 down from the clicked slot.
            Assert.Equal(SlotView(0).transform.position + new Vector3(50f, -150f, 0f), Find(Buttons).transform.position);
            Run($"click {Buttons}/Use - Button");
            // One potion heals health from 70/100 to 95/100, and its stack drops from 5 to 4.
            WaitUntil(() => Text("Canvas/PlayerPanel/HealthText") == "95/100", what: "the healing");
            WaitUntil(() => Quantity(0) == "4", what: "one potion less");
            Assert.Null(Find(Buttons));

            ClickSlot(1);
            Run($"click {Buttons}/Use - Button");
            // Mana goes the same way, from 70 to 95, and that stack from 5 to 4.
            WaitUntil(() => Text("Canvas/PlayerPanel/ManaText") == "95/100" && Slots[1].Quantity == 4, what: "the mana");

            ClickSlot(2);
            Run($"click {Buttons}/Equip - Button");
            WaitUntil(() => Attack.WeaponEquipped != null, what: "the sword");
            Assert.Equal("WoodenSword", Attack.WeaponEquipped.Name);
            Assert.Null(Slots[2]);
            // The sword left the backpack for the weapon slot, so its slot and icon empty.
            Assert.False(Icon(2).activeSelf);

            ClickSlot(2);
            Assert.Null(Find(Buttons));
            // An empty slot opens no panel and shows this message instead.
            Assert.Equal("Ocultamos Panel Buttons porque ha seleccionado un Slot vacío.", Text("Canvas/Debug/Message"));

            // ContainerManager unequips locally: the staff leaves the slot without a request.
            ClickSlot(3);
            Run($"click {Buttons}/Unequip - Button");
            // Asserted right after the click, with no wait, as no server answer is involved.
            Assert.Null(Slots[3]);

            Run($"click {Window}/Container/Close - Button");
            Assert.Null(Find(Window));
        }

        [Fact]
        public void ABackpackOffersItsFirstEmptySlotThenAStackWithRoom()
        {
            EnterMap("Ana Luz", "Hero One");
            WaitUntil(() => Find(Window) != null, what: "the backpack");
            Item potion = Slots[0];
            var stone = new Item { ID = "stone", Name = "Stone" };
            Assert.True(ContainerManager.Instance.HasSpaceForItem(BackpackId, stone, 1));
            // With slot 2 empty, a single potion is given slot 2 rather than the room on its stack
            // in slot 0.
            Assert.Equal(2, ContainerManager.Instance.GetSlotIndexForItem(BackpackId, potion, 1));

            for (int i = 2; i < 8; i++)
            {
                Slots[i] = stone;
            }
            // Five potions in a stack of at most 20: fifteen more fit, sixteen do not.
            Assert.True(ContainerManager.Instance.HasSpaceForItem(BackpackId, potion, 15));
            // With no empty slot the stack in slot 0 is offered: 5 + 15 = 20 fits, 5 + 16 = 21
            // does not.
            Assert.Equal(0, ContainerManager.Instance.GetSlotIndexForItem(BackpackId, potion, 15));
            Assert.False(ContainerManager.Instance.HasSpaceForItem(BackpackId, potion, 16));
            // -1 means no slot fits, and the full-backpack message is shown.
            Assert.Equal(-1, ContainerManager.Instance.GetSlotIndexForItem(BackpackId, stone, 1));
            Assert.Equal("No hay espacio disponible.", Text("Canvas/Debug/Message"));
            // An unknown container ID gives false and its own message.
            Assert.False(ContainerManager.Instance.HasSpaceForItem("nowhere", stone, 1));
            Assert.Equal("El contenedor con ID nowhere no existe.", Text("Canvas/Debug/Message"));
        }

        [Fact]
        public void EquippingFromTheBackpackIsRefusedWhileTheSlotIsTaken()
        {
            EnterAfter((earlier, ground) =>
            {
                PickUp(earlier, ground, "WoodenSword", ActionType.PickUpAndEquipItem);
                PickUp(earlier, ground, "MageStaff", ActionType.PickUpAtOwnerContainer);
            });
            WaitUntil(() => Attack.WeaponEquipped != null, what: "the sword");

            ClickSlot(2);
            Run($"click {Buttons}/Equip - Button");
            Host.Wait(0.5f);
            // The refusal names the equipped item, and neither the staff nor the sword moves.
            Assert.Equal("Ya tienes equipado WoodenSword, desquipalo para poder equipar.", Text("Canvas/Debug/Message"));
            Assert.Equal("MageStaff", Slots[2].Name);
            Assert.Equal("WoodenSword", Attack.WeaponEquipped.Name);

            // A potion is no equipment: the server is asked and refuses, nothing moves.
            ClickSlot(0);
            Run($"click {Buttons}/Equip - Button");
            Host.Wait(0.5f);
            // The potion stack keeps all 5 and the panel closes.
            Assert.Equal(5, Slots[0].Quantity);
            Assert.Null(Find(Buttons));
            lock (Logs)
            {
                Assert.DoesNotContain(Logs, l => l.Contains("Exception"));
            }
        }

        [Fact]
        public void UsingTheLastPotionEmptiesItsSlot()
        {
            EnterAfter((earlier, ground) =>
            {
                PickUp(earlier, ground, "HealthPotion", ActionType.PickUpAtOwnerContainer, quantity: 1);
                earlier.Send(new Net_DamageRequest { Id = "creature", CharacterId = earlier.CharacterId, DamageAmount = 30, DamageType = DamageType.Normal, EntityType = EntityType.Character });
                earlier.Until<Net_OnDamage>();
            });
            // The single potion lands in slot 2 with quantity 1, and the quantity badge is hidden
            // for one item.
            Assert.Equal(1, Slots[2].Quantity);
            Assert.False(SlotView(2).transform.Find("QuantityBackground").gameObject.activeSelf);

            ClickSlot(2);
            Run($"click {Buttons}/Use - Button");
            // Using the last one empties the slot itself, not just its count.
            WaitUntil(() => Slots[2] == null, what: "the slot to empty");
            Assert.False(Icon(2).activeSelf);
        }

        [Fact]
        public void AStatusRemovesTheSceneItemsItLeavesOut()
        {
            EnterMap("Ana Luz", "Hero One");
            WaitUntil(() => OnGround.Length == 6, what: "the items on the ground");
            ItemToAdd kept = Ground("WoodenSword");
            var status = new SceneItemNetDto { Id = kept.GetComponent<ItemId>().GetItemId(), Position = new Position(13f, 0f, 15f), Item = kept.InventoryItem };

            // The handler is fed directly with a status that lists only the sword; every ground
            // item it leaves out is removed.
            new OnSceneItemStatusHandler().Handle(new Net_OnSceneItemStatus { ItemList = new[] { status } }, 0);
            // Unity destroys objects at the end of a frame, so a step runs before checking.
            Host.Step();
            Assert.Equal(new[] { kept }, OnGround);
            // An empty list removes every ground item.
            new OnSceneItemStatusHandler().Handle(new Net_OnSceneItemStatus { ItemList = new SceneItemNetDto[0] }, 0);
            Host.Step();
            Assert.Empty(OnGround);
        }

        [Fact]
        public void AStatusBuildsPlainItemsByTheirCodeAndSkipsAnUnknownCode()
        {
            EnterMap("Ana Luz", "Hero One");
            WaitUntil(() => OnGround.Length == 6, what: "the items on the ground");
            // Builds a plain item whose ID, code and name are all the given code; "Rock" has no
            // matching code and is skipped.
            SceneItemNetDto Plain(string code) => new SceneItemNetDto { Id = "plain-" + code, Quantity = 1, Position = new Position(5f, 0f, 5f), Item = new Item { ID = code, ItemCode = code, Name = code, Icon = Resources.Load<Sprite>(code), Description = "" } };
            var status = new Net_OnSceneItemStatus { ItemList = new[] { Plain("Container"), Plain("WoodenSword"), Plain("Rock") } };

            // A second status must not add another copy of anything.
            new OnSceneItemStatusHandler().Handle(status, 0);
            new OnSceneItemStatusHandler().Handle(status, 0);
            Host.Step();
            // The first status removes the six original items, as they are not listed, and keeps
            // only the two known codes; the second status adds no copies, as the child count of 2
            // confirms.
            Assert.Equal(new[] { "Container", "WoodenSword" }, OnGround.Select(i => i.InventoryItem.ItemCode));
            Assert.Equal(2, Find("SceneItems").transform.childCount);
            // A container built from a status starts with no items.
            Assert.Empty(((ContainerItem)Ground("Container").InventoryItem).Items);
        }

        [Fact]
        public void DraggingTheBackpackWindowMovesItWithinTheCanvas()
        {
            EnterMap("Ana Luz", "Hero One");
            WaitUntil(() => Find(Window) != null, what: "the backpack");
            var window = (RectTransform)Find(Window).transform;
            Vector2 start = window.anchoredPosition;

            EngineHost.Drag(Find(Window + "/Container/Title - TMP"), new Vector2(960f, 540f), new Vector2(1060f, 490f), 4);
            // At scale 1 the window moves by exactly the pointer's 100 by -50.
            Assert.Equal(start + new Vector2(100f, -50f), window.anchoredPosition);
            // On a canvas scaled by two, a pointer move of 100 by 50 pixels is 50 by 25 canvas units.
            var scaler = Find("Canvas").GetComponent<CanvasScaler>();
            scaler.scaleFactor = 2f;
            EngineHost.Drag(Find(Window), new Vector2(960f, 540f), new Vector2(1060f, 590f), 4);
            // The pointer moves 100 by 50 pixels, or 50 by 25 canvas units at scale 2; added to
            // the earlier (100, -50) that gives (150, -25).
            Assert.Equal(start + new Vector2(150f, -25f), window.anchoredPosition);
            scaler.scaleFactor = 1f;
            // The canvas is 1920 by 1080 and the window 320 by 400.
            EngineHost.Drag(Find(Window), new Vector2(960f, 540f), new Vector2(-3000f, 3000f), 4);
            // The window is held inside the canvas: 960 − 320 / 2 = 800 and 540 − 400 / 2 = 340,
            // with the scale back at 1.
            Assert.Equal(new Vector2(-800f, 340f), window.anchoredPosition);
        }
    }
}
