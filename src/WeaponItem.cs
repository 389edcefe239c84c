/*
 * A weapon item asset whose weapon fields are sent over the network after the base item's fields;
 * Deserialize must read them back in exactly the order Serialize writes them.
 */
using LiteNetLib.Utils;
using UnityEngine;

[CreateAssetMenu(fileName = "New Weapon", menuName = "Items/Weapon")]
public class WeaponItem : EquipmentItem
{
    [Header("Information Weapon")]
    public WeaponType WeaponType;
    public int Damage;
    public float Range;
    public int ManaRequired;
    public Projectile ProjectilePrefab;

    public override void Serialize(NetDataWriter writer)
    {
        base.Serialize(writer);
        writer.Put(WeaponType.ToString());
        writer.Put(Damage);
        writer.Put(Range);
        writer.Put(ManaRequired);
        writer.Put(ProjectilePrefab != null ? ProjectilePrefab.name : "");
    }

    public override void Deserialize(NetDataReader reader)
    {
        base.Deserialize(reader);
        // Parses the name written by Serialize; an unknown name makes Enum.Parse throw.
        WeaponType = (WeaponType)System.Enum.Parse(typeof(WeaponType), reader.GetString());
        Damage = reader.GetInt();
        Range = reader.GetFloat();
        ManaRequired = reader.GetInt();
        string projectileName = reader.GetString();
        // An empty name means no projectile; otherwise the prefab is loaded from Resources by that
        // name, which gives null if no such asset is found.
        ProjectilePrefab = string.IsNullOrEmpty(projectileName) ? null : Resources.Load<Projectile>(projectileName);
    }
}
