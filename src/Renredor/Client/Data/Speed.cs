/*
 * Wraps a single float speed set by the constructor.
 */
namespace Renredor.Client.Data
{
    public class Speed
    {
        public float CurrentSpeed { get; set; }

        public Speed(float currentSpeed)
        {
            CurrentSpeed = currentSpeed;
        }
    }
}
