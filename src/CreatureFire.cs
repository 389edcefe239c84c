using LiteNetLib.Utils;
using UnityEngine;

/// <summary>
/// A creature that burns whoever stands in it; its body follows the base creature's fields.
/// </summary>
public class CreatureFire : Creature
{
    public int DamageAmount { get; set; }

    public override void Serialize(NetDataWriter writer)
    {
        base.Serialize(writer);
        writer.Put(DamageAmount);
    }

    public override void Deserialize(NetDataReader reader)
    {
        base.Deserialize(reader);
        DamageAmount = reader.GetInt();
    }
}
