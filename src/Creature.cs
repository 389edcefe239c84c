/*
 * Holds a creature's identifying text and moves it through a LiteNetLib network buffer. Serialize
 * and Deserialize handle the same four strings in the same order: Id, Name, Description, Gender. A
 * reader only decodes correctly if the writer used this layout, so an override of either method
 * must change both sides together.
 */
using Renredor.Client.Data;
using LiteNetLib.Utils;
using UnityEngine;


public class Creature : ScriptableObject
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }

    public string Gender { get; set; }

    public Creature()
    {
    }

    public Creature(string id, string name, string description, Health health, string gender)
    {
        Id = id;
        Name = name;
        Description = description;
        Gender = gender;
    }

    public virtual void Serialize(NetDataWriter writer)
    {
        writer.Put(Id);
        writer.Put(Name);
        writer.Put(Description);
        writer.Put(Gender);
    }

    public virtual void Deserialize(NetDataReader reader)
    {
        Id = reader.GetString();
        Name = reader.GetString();
        Description = reader.GetString();
        Gender = reader.GetString();
    }
}
