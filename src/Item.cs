/*
 * Describes an inventory item asset and how it travels over the network. Create picks the class
 * from the type name written ahead of the item's body, then Deserialize reads the fields in the
 * same order Serialize wrote them. Use, Equip and Unequip only log and report success here, and
 * the methods are virtual so subclasses can replace them.
 */
using LiteNetLib.Utils;
using UnityEngine;

[CreateAssetMenu(fileName = "New Item", menuName = "Items/Item")]
public class Item : ScriptableObject
{
    [Header("Information")]
    public string ID;
    public string ItemCode;
    public string Name;
    public Sprite Icon;
    public string Description;
    public bool Consumable;
    public bool Acumulable;
    public int MaxAcumulable;
    public int Quantity;

    public virtual bool Use()
    {
        Debug.Log("Using " + Name);
        return true;
    }

    public virtual bool Equip()
    {
        Debug.Log("Equipping " + Name);
        return true;
    }

    public virtual bool Unequip()
    {
        Debug.Log("Unequipping " + Name);
        return true;
    }

    /// <summary>
    /// The item whose class has this name, as the packets write it before each item's body.
    /// </summary>
    public static Item Create(string typeName)
    {
        // Each case uses nameof, so the strings follow the class names. Net_OnItemPickUp writes
        // those names with GetType().Name.
        switch (typeName)
        {
            case nameof(ItemPotion): return new ItemPotion();
            case nameof(HealthPotionItem): return new HealthPotionItem();
            case nameof(ManaPotionItem): return new ManaPotionItem();
            case nameof(ExperiencePotionItem): return new ExperiencePotionItem();
            case nameof(BootsItem): return new BootsItem();
            case nameof(WeaponItem): return new WeaponItem();
            case nameof(ContainerItem): return new ContainerItem();
            case nameof(EquipmentItem): return new EquipmentItem();
            default:
                // An unknown name gives a base Item rather than null, so the caller's next
                // Deserialize call still has an object to read the base fields into.
                Debug.LogWarning("Unknown item type: " + typeName);
                return new Item();
        }
    }

    /// <summary>
    /// The icon travels by its name; the receiver loads its own sprite of that name.
    /// </summary>
    public virtual void Serialize(NetDataWriter writer)
    {
        // Null strings are written as empty strings, so a missing value comes back as an empty
        // string after a round trip, not as null.
        writer.Put(ID ?? "");
        writer.Put(ItemCode ?? "");
        writer.Put(Name ?? "");
        writer.Put(Icon != null ? Icon.name : "");
        writer.Put(Description ?? "");
        writer.Put(Consumable);
        writer.Put(Acumulable);
        writer.Put(MaxAcumulable);
        writer.Put(Quantity);
    }

    public virtual void Deserialize(NetDataReader reader)
    {
        // The reads follow exactly the order of the writes in Serialize. Adding or reordering a
        // field means changing both methods together, or every later field is read from the wrong
        // bytes.
        ID = reader.GetString();
        ItemCode = reader.GetString();
        Name = reader.GetString();
        string iconName = reader.GetString();
        // An empty name gives a null Icon. A name with no sprite under Resources also gives null,
        // because Resources.Load returns null when nothing matches.
        Icon = string.IsNullOrEmpty(iconName) ? null : Resources.Load<Sprite>(iconName);
        Description = reader.GetString();
        Consumable = reader.GetBool();
        Acumulable = reader.GetBool();
        MaxAcumulable = reader.GetInt();
        Quantity = reader.GetInt();
    }
}
