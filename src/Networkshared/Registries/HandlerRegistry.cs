/*
 * Builds a map from packet type to handler class on first access, by scanning every loaded
 * assembly for concrete IPacketHandler types that are not generic definitions and carry
 * HandlerRegisterAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NetworkShared.Attributes;

namespace NetworkShared.Registries
{
    public class HandlerRegistry
    {
        public Dictionary<PacketType, Type> Handlers
        {
            get
            {
                // Laziness depends on emptiness: if a scan finds no handlers, each later access
                // scans again, and assemblies loaded after a scan that found handlers are not
                // seen.
                if (_handlers.Count == 0) Initialize();
                return _handlers;
            }
        }

        private Dictionary<PacketType, Type> _handlers = new Dictionary<PacketType, Type>();

        private void Initialize()
        {
            foreach (var (val, attr) in AppDomain.CurrentDomain.GetAssemblies()
                         .SelectMany(x => x.DefinedTypes)
                         .Where((x) => !x.IsAbstract && !x.IsInterface && !x.IsGenericTypeDefinition)
                         .Where((x) => typeof(IPacketHandler).IsAssignableFrom(x))
                         .Select((t) => (t, t.GetCustomAttribute<HandlerRegisterAttribute>())).Where((x) => x.Item2 != null)
                    )
            {
                // A second class tagged with the same packet type stops the scan with an exception
                // instead of replacing the first.
                if (!_handlers.ContainsKey(attr.PacketType))
                    _handlers[attr.PacketType] = val;
                else
                    throw new Exception(
                        $"Multiple handlers for '{attr.PacketType}' packet type detected! Only handler per packet type is supported!");
            }
        }
    }
}
