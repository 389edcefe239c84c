/*
 * Holds an NPC's id, name, description, health and gender, and moves them across the network with
 * LiteNetLib's writer and reader.
 */
using Renredor.Client.Data;
using LiteNetLib.Utils;
using UnityEngine;

public class Npc : ScriptableObject
{
    public Npc(){
    }

    public Npc(string id, string name, string description, Health health){
        this.Id = id;
        this.Name = name;
        this.Description = description;
        this.Health = health;
        this.Gender = Gender;
    }

    /// <summary>
    /// The field order here (Id, Name, Description, current then max health, Gender) must match
    /// Deserialize exactly, and overrides must keep both in step.
    /// </summary>
    public virtual void Serialize(NetDataWriter writer)
    {
        writer.Put(Id);
        writer.Put(Name);
        writer.Put(Description);
        writer.Put(Health.CurrentHealth);
        writer.Put(Health.MaxHealth);
        writer.Put(Gender);
    }

    public virtual void Deserialize(NetDataReader reader)
    {
        Id = reader.GetString();
        Name = reader.GetString();
        Description = reader.GetString();
        // Arguments are evaluated left to right, so the first constructor argument gets the
        // current health, which was written first.
        Health = new Health(reader.GetInt(), reader.GetInt());
        Gender = reader.GetString();

    }

    public string Id { get; set;}
    public string Name { get; set;}
    public string Description { get; set;}
    public Health Health { get; set;}
    public string Gender { get; set;}
}
