/*
 * Exposes the default serializer provider type and every loaded one.
 */
using System;

namespace FullInspector.Internal
{
    public interface fiILoadedSerializers
    {
        Type DefaultSerializerProvider { get; }

        Type[] AllLoadedSerializerProviders { get; }
    }
}
