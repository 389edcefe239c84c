using UnityEngine;

namespace Renredor.Example
{
    public static partial class Scenes
    {
        private static void BuildItems(Transform canvas, GameObject managers)
        {
        }
    }
}
