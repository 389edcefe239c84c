/*
 * Three float Euler angles, filled in by Net_OnRotation.
 */
namespace Renredor.Client.Data
{
    public class Rotation
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }
}
