/*
 * Damages characters that enter this object's trigger and repeats the damage at a fixed interval
 * while they stay. The time of the last hit is tracked per player and per collider. OnTriggerEnter
 * hits on arrival, Update repeats the hits, and OnTriggerExit deletes the timers. Every hit goes
 * through one send method, which asks the server for damage only for the local player's character.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjetoDeDanio : MonoBehaviour
{
    public int cantidadDeDanio = 10; // Cantidad de daño que causa el objeto
    public float tiempoParaDanioRepetido = 5.0f; // Tiempo de espera entre daños repetidos
    /// <summary>
    /// Maps a player id to a map from collider instance id to the Time.time of that collider's last
    /// hit. A player with several colliders inside the trigger gets one timer for each collider.
    /// </summary>
    private Dictionary<string, Dictionary<int, float>> tiempoUltimoDanioPorJugador = new Dictionary<string, Dictionary<int, float>>();
    private CreatureId _creatureId;


    void Start()
    {
        // Every damage request takes its source id from this component.
        _creatureId = GetComponent<CreatureId>();
        if (_creatureId == null)
            Debug.LogError("no se ha instanciado _creatureId");
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Character"))
        {
            // Expects a PlayerId somewhere in the collider's parent chain. Its value is the outer
            // key of the timer map.
            string playerId = other.GetComponentInParent<PlayerId>().GetPlayerId();
            int colliderId = other.GetInstanceID(); // Identificador único para cada colisionador

            if (!tiempoUltimoDanioPorJugador.ContainsKey(playerId))
            {
                tiempoUltimoDanioPorJugador[playerId] = new Dictionary<int, float>();
            }
            // OnTriggerExit deletes a collider's record, so a collider that left and re-enters is
            // hit at once. The time check only blocks another enter for a collider that is still
            // recorded.
            if (!tiempoUltimoDanioPorJugador[playerId].ContainsKey(colliderId) || Time.time - tiempoUltimoDanioPorJugador[playerId][colliderId] >= tiempoParaDanioRepetido)
            {
                // The time is recorded before the death check, so a dead player's collider is
                // still tracked and Update keeps timing it.
                tiempoUltimoDanioPorJugador[playerId][colliderId] = Time.time;
                Debug.Log($"Se ha causado {cantidadDeDanio} de daño al jugador {playerId}");
                if (other?.GetComponentInParent<CharacterHealth>().Death == true)
                {
                    Debug.Log("El jugador esta muerto, no hay necesidad de informar al servidor.");
                    return;
                }
                SendDamageFromCharacterToServer(_creatureId.GetCreatureId(), cantidadDeDanio, DamageType.Normal, playerId);
            }
        }
    }
    private void Update()
    {
        // Loops over copies of the outer map and of each key list, so the writes into the live
        // maps during the loop don't disturb enumeration.
        foreach (var jugadorEntry in new Dictionary<string, Dictionary<int, float>>(tiempoUltimoDanioPorJugador))
        {
            foreach (var colliderId in jugadorEntry.Value.Keys.ToList())
            {
                // With 5 s, a collider hit at t=10 is hit again on the first frame at or after
                // t=15, then t=20, and so on until it exits. Two colliders of one player give two
                // hits.
                if (Time.time - jugadorEntry.Value[colliderId] >= tiempoParaDanioRepetido)
                {
                    Debug.Log($"Se ha causado {cantidadDeDanio} de daño repetido al jugador {jugadorEntry.Key}");
                    tiempoUltimoDanioPorJugador[jugadorEntry.Key][colliderId] = Time.time;
                    SendDamageFromCharacterToServer(_creatureId.GetCreatureId(), cantidadDeDanio, DamageType.Normal, jugadorEntry.Key);
                }
            }
        }
    }

    private void SendDamageFromCharacterToServer(string id, int damageAmount, DamageType damageType, string characterId)
    {

        // Every client runs this trigger for all characters. Only the client whose local player
        // was hit sends the request, so other players' characters are not reported from here.
        if (characterId != NetworkClient.Instance.LocalPlayerId)
        {
            Debug.Log("Solo quitamos sangre al local");
            return;
        }
        // The repeat in Update reports the local character too, so death is checked here as well.
        if (EquipmentManager.Instance.Character?.CharacterHealth.Death == true)
        {
            return;
        }
        // The request takes the id and amount from this component's fields rather than from the
        // parameters. Both callers pass those same values.
        var message = new Networkshared.Packets.ClientServer.Net_DamageRequest
        {
            Id = _creatureId.GetCreatureId(),
            DamageAmount = cantidadDeDanio,
            DamageType = DamageType.Normal,
            EntityType = EntityType.Character,
            CharacterId = characterId
        };

        // Envía el mensaje al servidor
        NetworkClient.Instance.SendServer(message, LiteNetLib.DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Removing the collider's timer stops Update from repeating damage for it. The player's entry
    /// is removed once none of their colliders remain.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Character"))
        {
            string playerId = other.GetComponentInParent<PlayerId>().GetPlayerId();
            int colliderId = other.GetInstanceID();
            if (tiempoUltimoDanioPorJugador.ContainsKey(playerId) && tiempoUltimoDanioPorJugador[playerId].ContainsKey(colliderId))
            {
                tiempoUltimoDanioPorJugador[playerId].Remove(colliderId);
                Debug.Log($"El colisionador {colliderId} del jugador {playerId} ha salido del área de daño.");
                if (tiempoUltimoDanioPorJugador[playerId].Count == 0)
                {
                    tiempoUltimoDanioPorJugador.Remove(playerId);
                    Debug.Log($"El jugador {playerId} ha salido completamente del área de daño.");
                }
            }
        }
    }
}
