/*
 * Holds a character's experience: the current and total points, the level, and the points required
 * for the next level. The constructor sets all four together.
 */
namespace Renredor.Client.Data
{
    public class Experience
    {
        public int CurrentExperience { get; set; }
        public int TotalExperience { get; set; }
        public int Level { get; set; }
        public int ExperienceRequiredForNextLevel { get; set; }

        public Experience(int currentExperience, int totalExperience, int level, int experienceRequiredForNextLevel)
        {
            CurrentExperience = currentExperience;
            TotalExperience = totalExperience;
            Level = level;
            ExperienceRequiredForNextLevel = experienceRequiredForNextLevel;
        }
    }
}
