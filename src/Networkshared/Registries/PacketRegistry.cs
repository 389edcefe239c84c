/*
 * Lazily maps each packet type value to its packet type by creating an instance of every
 * INetPacket implementation in the loaded assemblies, interfaces excluded, and reading its Type
 * property.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NetworkShared.Registries
{
    public class PacketRegistry
    {
        public Dictionary<PacketType, Type> PacketTypes
        {
            get
            {
                if (_packetTypes.Count == 0) Initialize();
                return _packetTypes;
            }
        }

        private Dictionary<PacketType, Type> _packetTypes = new Dictionary<PacketType, Type>();

        private void Initialize()
        {
            var packetType = typeof(INetPacket);

            foreach (var p in AppDomain.CurrentDomain.GetAssemblies().SelectMany((s) => s.GetTypes()).Where((p) => packetType.IsAssignableFrom(p) && !p.IsInterface))
            {
                // Each type needs a parameterless constructor, which structs always have; Add
                // throws if two types report the same Type value.
                var instance = (INetPacket)Activator.CreateInstance(p);
                _packetTypes.Add(instance.Type, p);
            }
        }
    }
}
