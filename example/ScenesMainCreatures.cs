using UnityEngine;

namespace Renredor.Example
{
    public static partial class Scenes
    {
        private static void BuildCreatures(Transform canvas, GameObject managers)
        {
        }
    }
}
