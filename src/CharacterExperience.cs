/*
 * Keeps the character's experience, level and next-level threshold, and shows them through
 * UIManager. For the local player, keys E, R and T send the current values to the server with an
 * amount of 2, 3 or 200. SetExperience replaces all four fields from an Experience value.
 * AddExperience adds points locally and rolls any surplus over into new levels. Both methods push
 * the result to UIManager.
 */
using Renredor.Client.Data;
using LiteNetLib;
using Networkshared.Packets.ClientServer;
using UnityEngine;

public class CharacterExperience : MonoBehaviour
{
    [SerializeField] private int currentExperience = 0; // Experiencia actual del personaje.
    [SerializeField] private int totalExperience = 0; // Experiencia total acumulada del personaje.
    [SerializeField] private int level; // Nivel del personaje.
    [SerializeField] private int experienceRequiredForNextLevel; // Experiencia requerida para subir al próximo nivel.

    private int previousLevel;

    /// <summary>
    /// True while currentExperience is below the next-level threshold.
    /// </summary>
    public bool CanGainExperience => currentExperience < experienceRequiredForNextLevel;

    private void Update()
    {
        // Each key check returns from Update when the player is missing or not local, and that
        // also skips any later key checks in the same frame.
        if (Input.GetKeyDown(KeyCode.E))
        {
            var playerId = base.GetComponent<PlayerId>();
            if (playerId == null)
            {
                Debug.LogWarning("playerId es null");
                return;
            }

            if (playerId.GetPlayerId() != NetworkClient.Instance.LocalPlayerId)
            {
                Debug.LogWarning("playerId es diferente al NetworkClient");
                return;
            }

            // Sends the current snapshot plus the amount; nothing changes locally here.
            SendExperienceToServer(currentExperience, totalExperience, level, experienceRequiredForNextLevel, 2);
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            var playerId = base.GetComponent<PlayerId>();
            if (playerId == null)
            {
                Debug.LogWarning("playerId es null");
                return;
            }

            if (playerId.GetPlayerId() != NetworkClient.Instance.LocalPlayerId)
            {
                Debug.LogWarning("playerId es diferente al NetworkClient");
                return;
            }

            SendExperienceToServer(currentExperience, totalExperience, level, experienceRequiredForNextLevel, 3);
        }

        if(Input.GetKeyDown(KeyCode.T))
        {
            var playerId = base.GetComponent<PlayerId>();
            if (playerId == null)
            {
                Debug.LogWarning("playerId es null");
                return;
            }

            if (playerId.GetPlayerId() != NetworkClient.Instance.LocalPlayerId)
            {
                Debug.LogWarning("playerId es diferente al NetworkClient");
                return;
            }

            SendExperienceToServer(currentExperience, totalExperience, level, experienceRequiredForNextLevel, 200);
        }
    }

    private void SendExperienceToServer(int currentExperience, int totalExperience, int level, int experienceRequiredForNextLevel, int Amount)
    {
        var experience = new Experience(currentExperience, totalExperience, level, experienceRequiredForNextLevel);

        var netExperienceRequest = new Net_ExperienceRequest()
        {
            Amount = Amount,
            Experience = experience
        };

        NetworkClient.Instance.SendServer(netExperienceRequest, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Example: current 80, threshold 100, gain 250 gives 330. The first pass leaves 230, raises
    /// the level and sets the threshold to 200. The second pass leaves 30, raises the level again
    /// and sets the threshold to 400, where the loop stops. totalExperience gains the full 250.
    /// Gains of zero or less are ignored.
    /// </summary>
    public void AddExperience(int expObtenida)
    {
        if (expObtenida <= 0)
        {
            return;
        }

        currentExperience += expObtenida;

        while (currentExperience >= experienceRequiredForNextLevel)
        {
            // The remainder is taken before UpdateLevel zeroes currentExperience, then written
            // back.
            int remainder = currentExperience - experienceRequiredForNextLevel;
            UpdateLevel();
            currentExperience = remainder;
        }

        totalExperience += expObtenida;
        previousLevel = level;

        var experience = new Experience(currentExperience, totalExperience, level, experienceRequiredForNextLevel);

        Singleton<UIManager>.Instance.UpdatePlayerExperience(experience);
    }

    private void UpdateLevel()
    {
        level++;
        currentExperience = 0;
        // Doubles the threshold, so 100 becomes 200, then 400.
        experienceRequiredForNextLevel += experienceRequiredForNextLevel;
    }

    /// <summary>
    /// Ignored unless this object carries the local player's id.
    /// </summary>
    public void SetExperience(Experience experience)
    {
        var playerId = base.GetComponent<PlayerId>();
        if (playerId == null)
        {
            Debug.Log($"No se alcanzo a asignar el Id al player");
            return;
        }

        if (playerId.GetPlayerId() != NetworkClient.Instance.LocalPlayerId)
        {
            return;
        }

        this.currentExperience = experience.CurrentExperience;
        this.totalExperience = experience.TotalExperience;
        this.level = experience.Level;
        this.experienceRequiredForNextLevel = experience.ExperienceRequiredForNextLevel;

        Singleton<UIManager>.Instance.UpdatePlayerExperience(experience);
    }
}
